using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using CytaVia;

namespace CytaVia.Data.Command  
{
    /// <summary>
    /// This is a class that builds a query statement in the form of:
    /// SELECT * FROM Employee WHERE Name LIKE @Name%.
    /// </summary>
    public class Query
    {
        private readonly IDBContractEntity mContractEntity;
        private readonly List<SqlParameter> mParamList = new List<SqlParameter>();
        private readonly StringBuilder mSb = new StringBuilder();

        /// <summary>
        /// Constructor of class Query.
        /// </summary>
        public Query(IDBContractEntity contractEntity)
        {
            mContractEntity = contractEntity;
        }

        /// <summary>
        /// Add a query condition in the form of SomeTable.Name = @SomeName.
        /// </summary>
        /// <param name="paramName">Should sync with the property name of the destination object. For instance,
        /// if you have a custom class called Employee whose primary key is called ID, your paramName should
        /// be @ID, thus the query condition might be ID = @ID</param>
        /// <param name="value">The value of parameter.</param> 
        public void Add(string paramName, object value)
        {
            ThrowException.CheckString(paramName);
            // A null value becomes DBNull so the parameter is still sent. An Equal condition
            // against it matches no rows while ANSI_NULLS is on.
            if (value == null)
                value = DBNull.Value;

            // The name must start with '@'. The column name is what follows it: "@ID" yields
            // column "ID".
            if (paramName.IndexOf('@') != 0)
                throw new Exception(String.Format("Invalid parameter name {0}, the parameter name should start with @.", paramName));

            mParamList.Add(new SqlParameter(paramName, value));

            string colName = paramName.Substring(1);
            AppendWhereClause(mSb, colName, paramName, QueryOperator.Equal);
        }

        /// <summary>
        /// Add a query condition in the form of SomeTable.Name = @SomeName.
        /// </summary>
        /// <param name="paramName">Should sync with the property name of the destination object. For instance,
        /// if you have a custom class called Employee whose primary key is called ID, your paramName should
        /// be @ID, thus the query condition might be ID = @ID</param>
        /// <param name="value">The value of parameter.</param>
        /// <param name="queryOperator">A QueryOperator that specifies the relationship between colName and paramName.</param>
        public void Add(string paramName, object value, QueryOperator queryOperator)
        {
            ThrowException.CheckString(paramName);
            if (value == null)
                value = DBNull.Value;

            if (paramName.IndexOf('@') != 0)
                throw new Exception(String.Format("Invalid parameter name {0}, the parameter name should start with @.", paramName));

            mParamList.Add(new SqlParameter(paramName, value));

            string colName = paramName.Substring(1);
            AppendWhereClause(mSb, colName, paramName, queryOperator);
        }

        /// <summary>
        /// Add a query condition in the form of SomeTable.Name = @SomeName. This is a more common usage, cause a table
        /// may not necessarily sync with your class.
        /// </summary>
        /// <param name="colName">Name of a colum in a table that you are querying.</param>
        /// <param name="paramName">Should sync with the property name of the destination object. For instance,
        /// if you have a custom class called Employee whose primary key is called ID, your paramName should
        /// be @ID, thus the query condition might be ID = @ID</param>
        /// <param name="value">The value of parameter.</param>
        public void Add(string colName, string paramName, object value)
        {
            ThrowException.CheckString(paramName);
            if (value == null)
                value = DBNull.Value;

            if (paramName.IndexOf('@') != 0)
                throw new Exception(String.Format("Invalid parameter name {0}, the parameter name should start with @.", paramName));

            mParamList.Add(new SqlParameter(paramName, value));
            // colName is placed into the SQL text verbatim; only the value travels as a parameter.
            AppendWhereClause(mSb, colName, paramName, QueryOperator.Equal);
        }

        /// <summary>
        /// Add a query condition in the form of SomeTable.Name = @SomeName. This is a more common usage, cause a table
        /// may not necessarily sync with your class.
        /// </summary>
        /// <param name="colName">Name of a colum in a table that you are querying.</param>
        /// <param name="paramName">Should sync with the property name of the destination object. For instance,
        /// if you have a custom class called Employee whose primary key is called ID, your paramName should
        /// be @ID, thus the query condition might be ID = @ID</param>
        /// <param name="value">The value of parameter.</param>
        /// <param name="queryOperator">A QueryOperator that specifies the relationship between colName and paramName.</param>
        public void Add(string colName, string paramName, object value, QueryOperator queryOperator)
        {
            ThrowException.CheckString(paramName);
            if (value == null)
                value = DBNull.Value;

            if (paramName.IndexOf('@') != 0)
                throw new Exception(String.Format("Invalid parameter name {0}, the parameter name should start with @.", paramName));

            mParamList.Add(new SqlParameter(paramName, value));

            AppendWhereClause(mSb, colName, paramName, queryOperator);
        }

        /// <summary>
        /// Gets all SqlParameters in a form of array.
        /// </summary>
        public SqlParameter[] Params
        {
            get { return mParamList.ToArray(); }
        }

        /// <summary>
        /// Returns a string that containes the "Select" SQL statement to be executed.
        /// </summary>
        public string CommandText
        {
            get
            {
                // Add("@ID",5) then Add("@Name","Jo",LikeLeft) gives " ID=@ID AND Name LIKE
                // @Name+'%' AND". Dropping the last 3 chars removes the final AND and leaves a
                // trailing space, which SQL ignores.
                string temp = mSb.ToString();
                // With no conditions the contract statement is returned unchanged, without a
                // WHERE.
                if (string.IsNullOrEmpty(temp))
                    return mContractEntity.SqlContract;

                temp = temp.Substring(0, temp.Length - 3);
                return String.Format("{0} WHERE {1}", mContractEntity.SqlContract, temp);
            }
        }

        /// <summary>
        /// Returns the source entity type. This is typically used if you want to create a new instance of for
        /// filling data into one or more of its properties.
        /// </summary>
        public Type EntityType
        {
            // This is the runtime type of the contract entity, not the declared interface.
            get { return mContractEntity.GetType(); }
        }

        /// <summary>
        /// Every branch appends a leading space and a trailing "AND". CommandText relies on that
        /// shape when it trims.
        /// </summary>
        public static void AppendWhereClause(StringBuilder sb, string colName, string paramName, QueryOperator queryOperator)
        {
            switch (queryOperator)
            {
                case QueryOperator.Equal:
                    sb.Append(String.Format(" {0}={1} AND", colName, paramName));
                    break;
                case QueryOperator.GreatorAndEqualTo:
                    sb.Append(String.Format(" {0}>={1} AND", colName, paramName));
                    break;
                case QueryOperator.GreatorThan:
                    sb.Append(String.Format(" {0}>{1} AND", colName, paramName));
                    break;
                case QueryOperator.LessAndEqualTo:
                    sb.Append(String.Format(" {0}<={1} AND", colName, paramName));
                    break;
                case QueryOperator.LessThan:
                    sb.Append(String.Format(" {0}<{1} AND", colName, paramName));
                    break;
                case QueryOperator.LikeLeft:
                    // Prefix match. Any % or _ inside the value still acts as a LIKE wildcard.
                    sb.Append(String.Format(" {0} LIKE {1}+'%' AND",
                        colName, paramName));
                    break;
                case QueryOperator.LikeRight:
                    sb.Append(String.Format(" {0} LIKE '%'+{1} AND",
                        colName, paramName));
                    break;
                // Enum values outside the listed operators throw rather than silently dropping the
                // condition.
                default:
                    throw new Exception(String.Format(Strings.Command_UnhandledEnumeration, queryOperator.ToString()));
            }
        }
    }
}
