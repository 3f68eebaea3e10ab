namespace CytaVia.FxData.FxDb
{
    /// <summary>
    /// Sql语句生成器接口
    /// </summary>
    public interface ISqlCreater
    {
        /// <summary>
        /// 生成插入语句
        /// </summary>
        /// <returns>插入语句</returns>
        string CreateInsertSql();
        /// <summary>
        /// 生成插入语句
        /// </summary>
        /// <param name="strFilter">数据过滤条件</param>
        /// <returns>插入语句</returns>
        string CreateInsertSql(string strFilter);
        /// <summary>
        /// 生成更新语句
        /// </summary>
        /// <returns>更新语句</returns>
        string CreateUpdateSql();
        /// <summary>
        /// 生成更新语句
        /// </summary>
        /// <param name="strFilter">数据过滤条件</param>
        /// <returns>更新语句</returns>
        string CreateUpdateSql(string strFilter);
        /// <summary>
        /// 生成删除语句
        /// </summary>
        /// <returns>删除语句</returns>
        string CreateDeleteSql();
        /// <summary>
        /// 生成删除语句
        /// </summary>
        /// <param name="strFilter">数据过滤条件</param>
        /// <returns>删除语句</returns>
        string CreateDeleteSql(string strFilter);
    }
}
