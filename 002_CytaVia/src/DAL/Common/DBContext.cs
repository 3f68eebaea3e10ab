/*
 * Holds one SqlConnection and at most one pending SqlTransaction, and stamps both onto
 * IDBContextItem objects made by CreateReader or CreateOperation so they share them. The usual
 * order is: construct, optionally BeginTrans, create items, then Commit or Rollback, then Dispose.
 * The string-based constructors open the connection themselves. The IDbConnection constructors use
 * the connection as given, and a non-SqlConnection makes the cast throw InvalidCastException.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Data.SqlTypes;

namespace DAL.Common
{
    /// <summary>
    /// 表示数据库的上下文，包含数据库连接
    /// </summary>
    public class DBContext : IDisposable
    {
        private SqlConnection mConn;
        private SqlTransaction mTrans;
        /// <summary>
        /// 默认连接于系统配置的数据源
        /// </summary>
        public DBContext()
        {
            // Reads the "ConnectionString" app setting. A missing key returns null, and ToString
            // then throws NullReferenceException.
            mConn = new SqlConnection(ConfigurationManager.AppSettings["ConnectionString"].ToString());
            mConn.Open();
        }

        /// <summary>
        /// 使用连接字符串初始化的方式
        /// </summary>
        public DBContext(string connectionString)
        {
            mConn = new SqlConnection(connectionString);
            mConn.Open();
        }

        /// <summary>
        /// 使用IDbConnection初始化的方式
        /// </summary>
        /// <param name="conn"></param>
        public DBContext(IDbConnection conn)
        {
            // The connection is not opened here, so the caller must supply it open before
            // BeginTrans or any item uses it.
            mConn = (SqlConnection)conn;
        }

        /// <summary>
        /// 使用IDbConnection和IDbTransaction初始化的方式
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="trans"></param>
        public DBContext(IDbConnection conn,IDbTransaction trans)
        {
            mConn = (SqlConnection)conn;
            mTrans = (SqlTransaction)trans;
        }

        /// <summary>
        /// 关闭数据库连接
        /// </summary>
        public void Close()
        {
            if (mConn != null && mConn.State != ConnectionState.Closed)
                mConn.Close();
        }

        /// <summary>
        /// 开启一个事务
        /// </summary>
        public void BeginTrans()
        {
            // Needs an open connection. Items created before this call keep the transaction they
            // were given, which may be null.
            mTrans = mConn.BeginTransaction();
        }

        /// <summary>
        /// 事务提交并释放
        /// </summary>
        public void Commit()
        {
            if (mTrans == null)
                throw new ArgumentException("Transaction object must be initialized before use");

            mTrans.Commit();
            mTrans.Dispose();
            // Clearing the field makes items created afterwards run without a transaction, and
            // lets Dispose skip it.
            mTrans = null;
        }

        /// <summary>
        /// 事务回滚并释放
        /// </summary>
        public void Rollback()
        {
            if (mTrans == null)
                throw new ArgumentException("Transaction object must be initialized before use");
            mTrans.Rollback();
            mTrans.Dispose();
            mTrans = null;
        }

        /// <summary>
        /// 创建DataReader(只读)操作
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T CreateReader<T>() where T : IDBContextItem
        {
            // T needs a public parameterless constructor. Readers read inside the pending
            // transaction, if any.
            T w = Activator.CreateInstance<T>();

            // Connection and transaction are copied at creation time, so a later BeginTrans or
            // Commit does not update this item.
            w.Connection = mConn;
            w.Transaction = mTrans;
            return w;
        }

        /// <summary>
        /// 创建Operation(写入)操作
        /// </summary>
        /// <returns></returns>
        public T CreateOperation<T>() where T : IDBContextItem
        {
            T w = Activator.CreateInstance<T>();

            w.Connection = mConn;
            w.Transaction = mTrans;
            return w;
        }
        /// <summary>
        /// 释放数据库连接资源
        /// </summary>
        public void Dispose()
        {
            // A transaction still pending at this point was never committed, and
            // SqlTransaction.Dispose rolls it back.
            if (mTrans != null)
                mTrans.Dispose();

            // The connection is closed even when it was passed in by the caller.
            if (mConn != null && mConn.State != ConnectionState.Closed)
                mConn.Close();
        }
    }
}
