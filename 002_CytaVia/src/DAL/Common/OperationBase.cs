/*
 * Base for writes to a single table. A subclass registers key and value parameters, then calls
 * Insert, Update or Delete. The call builds the statement text for the table named at construction
 * and binds every registered parameter. It then executes on the connection and transaction set
 * through IDBContextItem, clears both lists and returns the affected row count.
 */
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DAL.Common
{
    public class OperationBase : IDBContextItem
    {
        private enum OperationMode
        {
            Insert,
            Update,
            Delete,
        }

        private SqlConnection mConn = null;
        private SqlTransaction mTrans = null;
        private string mTableName = string.Empty;
        /// <summary>
        /// Key parameters feed the WHERE clauses of Update and Delete. Value parameters feed SET
        /// and the INSERT column and value lists.
        /// </summary>
        private List<Parameter> mKeyList = new List<Parameter>();
        private List<Parameter> mParamList = new List<Parameter>();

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

        public OperationBase(string tableName)
        {
            this.mTableName = tableName;
        }

        protected void AddKey(string columnName, string paramName, object value)
        {
            mKeyList.Add(new Parameter { ColumnName = columnName, ParamName = paramName, Value = value });
        }

        protected void AddParameter(string columnName, string paramName, object value)
        {
            mParamList.Add(new Parameter { ColumnName = columnName, ParamName = paramName, Value = value });
        }

        protected int Insert()
        {
            return Execute(OperationMode.Insert);
        }

        protected int Update()
        {
            return Execute(OperationMode.Update);
        }

        protected int Delete()
        {
            return Execute(OperationMode.Delete);
        }

        private int Execute(OperationMode mode)
        {
            // Keys and values are bound together in every mode, so parameters the chosen statement
            // does not use are still added to the command.
            List<Parameter> keyList = new List<Parameter>();
            keyList.AddRange(mKeyList);
            keyList.AddRange(mParamList);

            SqlCommand command = mConn.CreateCommand();
            try
            {
                command.Transaction = mTrans;
                command.CommandType = System.Data.CommandType.Text;
                command.Parameters.AddRange(Parameter.GenerateParameters(keyList).ToArray());

                switch (mode)
                {
                    case OperationMode.Insert:
                        {
                            command.CommandText = GenerateInsertText(mParamList);
                            break;
                        }
                    case OperationMode.Delete:
                        {
                            command.CommandText = GenerateDeleteText(mKeyList);
                            break;
                        }
                    case OperationMode.Update:
                        {
                            command.CommandText = GenerateUpdateText(mKeyList, mParamList);
                            break;
                        }
                }


                return command.ExecuteNonQuery();
            }
            finally
            {
                // Both lists are emptied whether the command succeeds or throws, so every
                // operation needs its keys and values added again.
                if (mKeyList != null)
                    mKeyList.Clear();
                if (mParamList != null)
                    mParamList.Clear();
            }
        }

        private string GenerateUpdateText(List<Parameter> keyList, List<Parameter> paramList)
        {
            // Values are joined with commas and keys with AND, each taken from Parameter.ToString,
            // for example "Update T SET v1,v2 Where k1 AND k2".
            return string.Format("Update {0} SET {1} Where {2}",
                this.mTableName,
                string.Join(",", paramList.ConvertAll<string>(n => n.ToString()).ToArray()),
                string.Join(" AND ", keyList.ConvertAll<string>(n => n.ToString()).ToArray()));
        }

        private string GenerateInsertText(List<Parameter> paramList)
        {
            // Columns and placeholders come from the same list in the same order, so (Name,@n) and
            // (City,@c) give "INSERT INTO T (Name,City) VALUES(@n,@c)".
            return string.Format("INSERT INTO {0} ({1}) VALUES({2})",
                this.mTableName,
                string.Join(",", paramList.ConvertAll<string>(n => n.ColumnName).ToArray()),
                string.Join(",", paramList.ConvertAll<string>(n => string.Format("@{0}", n.ParamName)).ToArray()));
        }

        private string GenerateDeleteText(List<Parameter> keyList)
        {
            // At least one key must be added first, because an empty key list leaves the WHERE
            // keyword with nothing after it.
            return string.Format("DELETE {0} WHERE {1}",
                this.mTableName,
                string.Join(" AND ", keyList.ConvertAll<string>(n => n.ToString()).ToArray()));
        }
    }
}
