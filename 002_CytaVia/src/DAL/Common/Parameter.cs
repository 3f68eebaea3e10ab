using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace DAL.Common
{
    /// <summary>
    /// 参数类
    /// 每个新增/修改列均作为一个参数
    /// </summary>
    public class Parameter
    {
        /// <summary>
        /// SQL新增/修改列(表)名
        /// 表名需包含库名
        /// SQL语句为 "new"."log_player_battern"
        /// </summary>
        public String ColumnName
        {
            get;
            set;
        }
        /// <summary>
        /// SQL参数名
        /// 对应用户类的某属性
        /// </summary>
        public String ParamName
        {
            get;
            set;
        }
        /// <summary>
        /// SQL参数值
        /// 对应需SQL类某个属性的实际对象
        /// </summary>
        public Object Value
        {
            get;
            set;
        }

        /// <summary>
        /// 返回本类对应用SQL语句
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // ParamName is given without '@'. ColumnName "Age" with ParamName "Age" gives
            // "Age=@Age".
            return string.Format("{0}=@{1}", ColumnName, ParamName);
        }

        /// <summary>
        /// 将参数列表转换为SQL参数表
        /// </summary>
        /// <param name="paramList">传入参数</param>
        /// <returns>SQL参数表</returns>
        public static List<SqlParameter> GenerateParameters(List<Parameter> paramList)
        {
            // One SqlParameter per entry, in list order, named exactly as ParamName. A null list
            // throws.
            return paramList.ConvertAll(
                new Converter<Parameter, SqlParameter>(n => new SqlParameter(n.ParamName, n.Value)));
        }
    }
}
