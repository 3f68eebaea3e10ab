/*
 * Base for readers that run one fixed SELECT text and map each result row to T. A subclass adds
 * filter parameters, then calls ToList or First. The connection and transaction are set through
 * the explicitly implemented IDBContextItem. Each run clears the parameters afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;

namespace DAL.Common
{
    public abstract class ObjectBaseReader<T> : IDBContextItem
    {
        private SqlConnection mConn;
        private SqlTransaction mTrans;

        System.Data.SqlClient.SqlConnection IDBContextItem.Connection
        {
            set { mConn = value; }
            get { return mConn; }
        }
        System.Data.SqlClient.SqlTransaction IDBContextItem.Transaction
        {
            set { mTrans = value; }
            get { return mTrans; }
        }

        private readonly String mQuery = string.Empty;
        private readonly List<Parameter> mParamList = new List<Parameter>();

        /// <summary>
        /// The query text must have no WHERE of its own if parameters will be added, because
        /// GenerateQuery appends one.
        /// </summary>
        public ObjectBaseReader(String query)
        {
            this.mQuery = query;
        }

        protected void AddParameter(string columnName, string paramName, object value)
        {
            this.mParamList.Add(new Parameter { ColumnName = columnName, ParamName = paramName, Value = value });
        }

        protected List<T> ToList()
        {
            try
            {
                SqlCommand command = mConn.CreateCommand();
                command.CommandText = GenerateQuery(mQuery, this.mParamList);
                command.CommandType = System.Data.CommandType.Text;
                command.Parameters.AddRange(Parameter.GenerateParameters(mParamList).ToArray());
                command.Transaction = this.mTrans;

                using (SqlDataReader reader = command.ExecuteReader())
                {
                    return ConvertToObject(reader);
                }
            }
            finally
            {
                // Clearing in finally means each call starts with no filters, even after a
                // failure, so parameters must be added again before every read.
                this.mParamList.Clear();
            }
        }

        protected T First()
        {
            List<T> list = ToList();
            // No rows give default(T), which is null for reference types.
            if (list.Count == 0)
                return default(T);
            else
                return list[0];
        }

        private string GenerateQuery(String query, List<Parameter> paramList)
        {
            if (paramList.Count == 0)
                return query;
            else
            {
                // Each parameter contributes its ToString text, and the parts are joined with AND.
                // A base query with two parameters becomes "base Where p1 AND p2".
                return string.Format("{0} Where {1}",
                query, string.Join(" AND ", paramList.ConvertAll<string>(n => n.ToString()).ToArray()));
            }
        }

        private List<T> ConvertToObject(SqlDataReader sqlDataReader)
        {
            List<T> list = new List<T>();

            while (sqlDataReader.Read())
            {
                list.Add(ConvertObject(sqlDataReader));
            }

            return list;
        }

        protected abstract T ConvertObject(SqlDataReader sqlDataReader);
    }
}
