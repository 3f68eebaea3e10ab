namespace CytaVia.FxData.FxDb
{
    /// <summary>
    /// 可写连接接口
    /// </summary>
    public interface IConWrite
    {
        /// <summary>
        /// 打开事务
        /// </summary>
        /// <returns>操作是否成功</returns>
        bool BeginTrans();

        /// <summary>
        /// 提交事务；有语句失败时回滚
        /// </summary>
        /// <returns>操作是否成功</returns>
        bool EndTrans();
        /// <summary>
        /// 更新数据库
        /// </summary>
        /// <param name="sql">写入SQL语句</param>
        /// <returns>操作是否成功</returns>
        /// <seealso cref="ISqlCreater"/>
        bool Modify(string sql);
    }
}
