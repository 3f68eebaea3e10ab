/*
 * Reads from SQL Server over a connection it is given and never opens or closes. Each method
 * creates a command on that connection and disposes it when the method returns. Text queries yield
 * a data reader or a filled DataTable. Stored procedures get their parameters copied from
 * IParameter values by name. GetTbTemplate returns only a table's schema.
 */
using System.Data;
using System.Data.SqlClient;
using CytaVia;

namespace CytaVia.FxData.FxDb
{
    /// <summary>
    /// SQL Server 数据库连接
    /// </summary>
    public sealed class SqlConRead : IConRead
    {
        SqlConnection m_Con = null;
        public SqlConRead(SqlConnection con)
        {
            m_Con = con;
        }
        #region IConRead 成员

        SqlDataReader IConRead.GetDataReader(string sql)
        {
            using (SqlCommand cmd = m_Con.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.CommandType = CommandType.Text;
                // SingleResult asks for the first result set only. The caller receives the reader
                // and is responsible for closing it.
                return cmd.ExecuteReader(CommandBehavior.SingleResult);
            }
        }
        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="procName"></param>
        /// <param name="para"></param>
        /// <returns></returns>
        System.Data.DataTable IConRead.GetProcedure(string procName, IParameter[] para)
        {
            using (SqlCommand cmd = m_Con.CreateCommand())
            {
                cmd.CommandText = procName;
                cmd.CommandType = CommandType.StoredProcedure;

                // A null or empty array runs the procedure with no parameters.
                if (para != null)
                    if (para.Length > 0)
                    {
                        foreach (IParameter p in para)
                        {
                            SqlParameter _parameter = new SqlParameter();
                            // Only the value and name are copied, so the provider infers each
                            // parameter's type from its value.
                            _parameter.Value = p.Value;
                            _parameter.ParameterName = p.ParameterName;
                            cmd.Parameters.Add(_parameter);
                        }
                    }

                SqlDataAdapter adp = new SqlDataAdapter(cmd);
                DataTable result = new DataTable();
                adp.Fill(result);
                // The result is named after the procedure.
                result.TableName = procName;
                adp.Dispose();
                return result;
            }
        }
        public DataTable GetTbTemplate(string tablename)
        {
            using (SqlCommand cmd = m_Con.CreateCommand())
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // "top 0" returns no rows, so the query serves only to read the table's schema.
                sb.Append("Select top 0 * from ");
                sb.Append(tablename);
                cmd.CommandText = sb.ToString();
                cmd.CommandType = CommandType.Text;

                SqlDataAdapter adp = new SqlDataAdapter(cmd);
                DataTable result = new DataTable();
                // FillSchema gives the table its columns and primary key, which SqlBuilder needs
                // in its template for UPDATE and DELETE.
                adp.FillSchema(result, SchemaType.Mapped);
                adp.Dispose();
                return result;
            }
        }


        public DataTable GetData(string sql)
        {
            using (SqlCommand cmd = m_Con.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.CommandType = CommandType.Text;

                SqlDataAdapter adp = new SqlDataAdapter(cmd);
                DataTable result = new DataTable();
                adp.Fill(result);
                adp.Dispose();
                return result;
            }
        }

        #endregion
    }
}
