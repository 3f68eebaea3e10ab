/*
 * Holds one process-wide SQL Server connection and hands out read and write wrappers over it.
 * Connect builds a connection string from server, database, login and optional password, and opens
 * it under a lock. The result is kept in a static field. Later Connect calls keep that first
 * instance and return true, ignoring their arguments. Instance returns the field, which is null
 * until a Connect succeeds. Every GetConRead and GetConWrite wraps the same connection, and the
 * overloads with a wait poll its state once a second before giving up.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Threading;
using CytaVia.FxIO;

namespace CytaVia.FxData.FxDb
{
    /// <summary>
    /// SQL Server 数据库连接管理
    /// </summary>
    public class SqlDbConFactory : IConFactory
    {
        /// <summary>
        /// The single shared instance; once set it is never replaced.
        /// </summary>
        static SqlDbConFactory dbCon = null;

        SqlConnection m_Con = null;
        /// <summary>
        /// 初始化连接字符串
        /// </summary>
        /// <param name="ServerName">服务器名称</param>
        /// <param name="DbName">数据库名称</param>
        /// <param name="UserId">登陆名</param>
        /// <param name="Ps">登陆密码</param>
        private SqlDbConFactory(string ServerName, string DbName, string UserId, string Ps)
        {
            // Only null is rejected; empty server, database or login strings pass through to the
            // connection string.
            if (ServerName == null)
                throw new Exception("服务器名称不能为空");
            if (DbName == null)
                throw new Exception("数据库名称不能为空");
            if (UserId == null)
                throw new Exception("登陆名不能为空");

            StringBuilder constr = new StringBuilder(512);
            // A null or empty password leaves the password keyword out of the connection string
            // altogether.
            if (string.IsNullOrEmpty(Ps))
            {
                constr.Append("Pooling=true;packet size=4096;user id=");
                constr.Append(UserId);
                constr.Append(";Server=");
                constr.Append(ServerName);
                constr.Append(";persist security info=True;Database=");
                constr.Append(DbName);
            }
            else
            {
                constr.Append("Pooling=true;packet size=4096;user id=");
                constr.Append(UserId);
                constr.Append(";Server=");
                constr.Append(ServerName);
                constr.Append(";persist security info=True;Database=");
                constr.Append(DbName);
                constr.Append(";password=");
                constr.Append(Ps);
            }

            try
            {
                m_Con = new SqlConnection(constr.ToString());
                m_Con.Open();

                // A connection still closed after Open is treated as a failure, just like an
                // exception from Open.
                if (m_Con.State == ConnectionState.Closed)
                {
                    m_Con.Dispose();
                    throw new Exception();
                }
            }
            catch(Exception)
            {
                // The connection is disposed and the exception rethrown, so Connect can log it and
                // report false.
                if(m_Con != null)
                    m_Con.Dispose();
                throw;
            }
        }
        /// <summary>
        /// Serialises Connect so that concurrent callers cannot both build a connection.
        /// </summary>
        static object lckObj = new object();
        /// <summary>
        /// 初始化当前的连接
        /// </summary>
        /// <param name="ServerName">服务器名称</param>
        /// <param name="DbName">数据库名称</param>
        /// <param name="UserId">登陆名</param>
        /// <param name="Ps">登陆密码</param>
        /// <returns>true：成功 false：失败</returns>
        public static bool Connect(string ServerName, string DbName, string UserId, string Ps)
        {
            lock (lckObj)
            {
                try
                {
                    // Only the first successful call creates the connection.
                    if (dbCon == null)
                        dbCon = new SqlDbConFactory(ServerName, DbName, UserId, Ps);
                }
                catch (Exception ex)
                {
                    QuickFile.LogToFile(ex.ToString());

                    // Any failure leaves no instance, so a later Connect can try again.
                    dbCon = null;
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// 获取当前的实例句柄
        /// </summary>
        /// <returns></returns>
        public static SqlDbConFactory Instance()
        {
            return dbCon;
        }
        /// <summary>
        /// 获取SQL Server数据库只读句柄
        /// </summary>
        /// <returns>操作SQL Server 句柄</returns>
        public IConRead GetConRead()
        {
            // Each call returns a new reader wrapper over the same shared connection, or throws if
            // it is not open.
            if (m_Con.State == ConnectionState.Open)
                return new SqlConRead(m_Con);
            else
                throw new Exception("当前无有效数据库连接！");
        }
        /// <summary>
        /// 获取SQL Server 数据库只读句柄
        /// </summary>
        /// <param name="waitSec">等待秒数</param>
        /// <returns>操作SQL Server 句柄</returns>
        public IConRead GetConRead(ushort waitSec)
        {
            if (m_Con.State == ConnectionState.Open)
                return new SqlConRead(m_Con);
            else
            {
                // An open connection returns at once. Otherwise waitSec is the number of
                // one-second checks, and 0 means 30. For example, waitSec 3 sleeps at most three
                // times before throwing, blocking the calling thread throughout.
                if (waitSec > 0)
                {
                    // waitSec-- > 0 tests before decrementing, so a start of 3 gives passes at 3,
                    // 2 and 1.
                    while (waitSec-- > 0)
                    {
                        Thread.Sleep(1000);
                        if (m_Con.State == ConnectionState.Open)
                            return new SqlConRead(m_Con);
                    }
                    throw new Exception("当前无有效数据库连接！");
                }
                else
                {
                    waitSec = 30;
                    while (waitSec-- > 0)
                    {
                        Thread.Sleep(1000);
                        if (m_Con.State == ConnectionState.Open)
                            return new SqlConRead(m_Con);
                    }
                    throw new Exception("当前无有效数据库连接！");
                }
            }
        }
        /// <summary>
        /// 获取SQL Server 数据库读写句柄
        /// </summary>
        /// <returns>操作SQL Server 句柄</returns>
        public IConWrite GetConWrite()
        {
            // Each call returns a new writer over the same shared connection, so all writers share
            // its transactions.
            if (m_Con.State == ConnectionState.Open)
                return new SqlConWrite(m_Con);
            else
                throw new Exception("当前无有效的数据库连接！");
        }
        /// <summary>
        /// 获取SQL Server 数据库读写句柄
        /// </summary>
        /// <param name="waitSec">等待秒数</param>
        /// <returns>操作SQL Server 句柄</returns>
        public IConWrite GetConWrite(ushort waitSec)
        {
            // Waits exactly as GetConRead(ushort) does, with 0 again meaning 30 checks.
            if (m_Con.State == ConnectionState.Open)
                return new SqlConWrite(m_Con);
            else
            {
                if (waitSec > 0)
                {
                    while (waitSec-- > 0)
                    {
                        Thread.Sleep(1000);
                        if (m_Con.State == ConnectionState.Open)
                            return new SqlConWrite(m_Con);
                    }
                    throw new Exception("当前无有效的数据库连接！");
                }
                else
                {
                    waitSec = 30;
                    while (waitSec-- > 0)
                    {
                        Thread.Sleep(1000);
                        if (m_Con.State == ConnectionState.Open)
                            return new SqlConWrite(m_Con);
                    }
                    throw new Exception("当前无有效数据库连接！");
                }
            }
        }
    }//end class
}
