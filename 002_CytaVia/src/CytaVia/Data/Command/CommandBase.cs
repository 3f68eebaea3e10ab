/*
 * Base class for SQL Server commands bound to one connection, which is given at construction.
 * Derived classes run text commands through these helpers in one of two ways. A non-query can run
 * inside a caller's transaction. A query is filled into a DataTable, and its rows become either
 * one object of query.EntityType or an array of them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace CytaVia.Data.Command
{
    public class CommandBase
    {
        private readonly SqlConnection mConn;

        public CommandBase(SqlConnection conn)
        {
            ThrowException.CheckNull(conn);
            mConn = conn;
        }

        /// <summary>
        /// Returns the affected row count that ExecuteNonQuery reports. The command is disposed
        /// when the using block ends.
        /// </summary>
        protected int ExecuteNonQuery(SqlTransaction trans, string sqlCmd, SqlParameter[] parameters)
        {
            using (SqlCommand cmd = mConn.CreateCommand())
            {
                cmd.Transaction = trans;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sqlCmd;
                cmd.Parameters.AddRange(parameters);
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// No transaction is attached here, unlike ExecuteNonQuery. If the connection is closed,
        /// SqlDataAdapter.Fill opens it itself and closes it again afterwards.
        /// </summary>
        protected DataTable ExecuteAndGetDataTable(Query query)
        {
            using (SqlCommand cmd = mConn.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = query.CommandText;
                cmd.Parameters.AddRange(query.Params);

                DataTable tb = new DataTable();
                using (SqlDataAdapter sqlAdapter = new SqlDataAdapter(cmd))
                    sqlAdapter.Fill(tb);

                return tb;
            }
        }

        /// <summary>
        /// Zero rows give null, exactly one row is converted, and two or more rows throw, so the
        /// query must select by a unique key.
        /// </summary>
        protected object ExecuteAndGetObject(Query query)
        {
            DataTable tb = ExecuteAndGetDataTable(query);

            if (tb.Rows.Count == 0)
                return null;
            if (tb.Rows.Count > 1)
                throw new Exception("The selection logic has been corruptted as result of multiple objects returned.");

            return ObjectConverter.FillRowToObject(tb.Rows[0], query.EntityType, true);
        }

        protected Array ExecuteAndGetObjects(Query query)
        {
            DataTable tb = ExecuteAndGetDataTable(query);
            // The array's element type is query.EntityType rather than object, so callers can cast
            // the result to an array of that type.
            Array result = Array.CreateInstance(query.EntityType, tb.Rows.Count);

            for (int i = 0; i < tb.Rows.Count; i++)
                result.SetValue(ObjectConverter.FillRowToObject(tb.Rows[i], query.EntityType, true), i);

            return result;
        }


    }
}
