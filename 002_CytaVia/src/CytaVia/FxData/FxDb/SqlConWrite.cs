/*
 * Runs data-changing SQL inside one transaction on a connection that must already be open.
 * BeginTrans creates the command and its transaction. Modify runs statements through them,
 * counting each one that throws or affects no rows. EndTrans commits when that count is zero,
 * otherwise rolls back, and then resets the count. Modify throws if no transaction has begun, and
 * BeginTrans throws while one is still open, so calls must follow that order.
 */
using System;
using System.Data.SqlClient;
using CytaVia.FxIO;

namespace CytaVia.FxData.FxDb
{
    /// <summary>
    /// SQL Server 数据库连接
    /// </summary>
    public class SqlConWrite : IDisposable, IConWrite
    {

        #region 数据成员
        SqlConnection m_Con = null;
        SqlCommand m_Cmd = null;
        /// <summary>
        /// Failures since the last EndTrans; any nonzero value makes EndTrans roll back.
        /// </summary>
        int m_errcount = 0;
        #endregion

        #region 构造函数
        public SqlConWrite(SqlConnection con)
        {
            if (con == null || con.State != System.Data.ConnectionState.Open)
                throw new Exception(Strings.Sql_InputConError);
            m_Con = con;
        }
        #endregion

        #region 实现IConWrite成员

        /// <summary>
        /// 开始一个事务
        /// </summary>
        /// <returns></returns>
        public bool BeginTrans()
        {
            if (m_Cmd != null)
                throw new Exception("系统错误：在开始新的事务之前，没有结束当前的事务");
            try
            {
                m_Cmd = m_Con.CreateCommand();
                // If creating the transaction fails, the exception is logged and false is
                // returned, but m_Cmd stays set, so a later BeginTrans throws until EndTrans
                // clears it.
                m_Cmd.Transaction = m_Con.BeginTransaction();
                return true;
            }
            catch (Exception ex)
            {
                QuickFile.LogToFile(ex.ToString());

                return false;
            }
        }
        /// <summary>
        /// 结束一个事务
        /// </summary>
        /// <returns></returns>
        public bool EndTrans()
        {
            if (m_Cmd != null)
            {
                if (m_errcount > 0)
                    m_Cmd.Transaction.Rollback();
                else
                    m_Cmd.Transaction.Commit();
                m_Cmd.Dispose();
                m_Cmd = null;
            }

            // The result reports whether any failure was counted, even when no transaction was
            // open; the count is reset either way.
            if (m_errcount > 0)
            {
                m_errcount = 0;
                return false;
            }
            else
            {
                m_errcount = 0;
                return true;
            }
        }
        /// <summary>
        /// 执行修改数据库操作
        /// </summary>
        /// <param name="sql"></param>   
        /// <returns>true：成功 false：失败</returns>
        public bool Modify(string sql)
        {
            if (m_Cmd != null)
            {
                try
                {
                    m_Cmd.CommandText = sql;
                    // A statement affecting no rows counts as a failure. For example, an UPDATE
                    // whose WHERE matches nothing makes the whole transaction roll back.
                    if (m_Cmd.ExecuteNonQuery() <= 0)
                    {
                        m_errcount++;
                        return false;
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    QuickFile.LogToFile(ex.ToString());
                    m_errcount++;
                    return false;
                }
            }
            else
                throw new Exception("系统错误：在处理事务之前，没有开始事务");
        }
        #endregion

        #region IDisposable 成员

        /// <summary>
        /// Disposes the open transaction, if any, and the command, leaving the shared connection as
        /// it is.
        /// </summary>
        public void Dispose()
        {
            if (m_Cmd != null)
            {
                if (m_Cmd.Transaction != null)
                    m_Cmd.Transaction.Dispose();
                m_Cmd.Dispose();
            }
        }

        #endregion
    }
}
