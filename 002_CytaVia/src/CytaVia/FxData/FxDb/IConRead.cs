using System.Data;
using System.Data.SqlClient;

namespace CytaVia.FxData.FxDb
{
    /// <summary>
    /// 只读连接接口
    /// </summary>
    public interface IConRead
    {
        /// <summary>
        /// 流读取操作
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <returns>Reader实例</returns>
        SqlDataReader GetDataReader(string sql);
        /// <summary>
        /// 获取查询的表
        /// </summary>
        /// <param name="sql">sql语句</param>
        /// <returns>查询到的表</returns>
        /// <remarks>如无查询结果则会返回该表的Table结构</remarks>
        DataTable GetData(string sql);
        /// <summary>
        /// 调用存储过程
        /// </summary>
        /// <param name="procName">存储过程名称</param>
        /// <param name="para">入口参数数组</param>
        /// <returns>存储过程执行结果转换成的数据表</returns>
        DataTable GetProcedure(string procName,IParameter[] para);
        /// <summary>
        /// 按表名在数据库中读取模版表
        /// </summary>
        /// <param name="tablename">表名</param>
        /// <returns>读取到的表结构</returns>
        DataTable GetTbTemplate(string tablename);
    }
}
