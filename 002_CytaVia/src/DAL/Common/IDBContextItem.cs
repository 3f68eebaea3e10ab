using System.Data.SqlClient;

namespace DAL.Common
{
    /// <summary>
    /// 提供数据库写入/读取操作的基类
    /// </summary>
    public interface IDBContextItem
    {
        /// <summary>
        /// 关联的上下文对象
        /// </summary>
        SqlConnection Connection { get; set; }
        /// <summary>
        /// 关联的事务控制对象 可选
        /// </summary>
        SqlTransaction Transaction { get; set; }
    }
}
