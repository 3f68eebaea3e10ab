/*
 * Builds an object from one DataRow by reflection. It creates an instance of the given type with
 * its parameterless constructor. Then, for each public property marked with MapAttribute, it
 * copies the column of the same name.
 */
using System;
using System.Reflection;
using System.Data;


namespace CytaVia.Data
{
    /// <summary>
    /// 对象转换类
    /// </summary>
    public static class ObjectConverter
    {
        /// <summary>
        /// 填充数据为对象
        /// </summary>
        /// <param name="row">数据源</param>
        /// <param name="type">目地类型</param>
        /// <param name="mapContraint">是否启用约束映射</param>
        /// <returns></returns>
        public static object FillRowToObject(DataRow row, Type type, bool mapContraint)
        {
            object result = Activator.CreateInstance(type);
            PropertyInfo[] infos = result.GetType().GetProperties();
            DataColumnCollection columns = row.Table.Columns;
            foreach (PropertyInfo info in infos)
            {
                if (info.GetCustomAttributes(typeof(MapAttribute), true).Length > 0)
                {
                    // With mapContraint true, a marked property that has no matching column
                    // throws. With it false, that property keeps its default value.
                    if ((columns[info.Name] == null) && mapContraint)
                        throw new Exception(string.Format("The value of {0} is not set.", info.Name));
                    // DBNull values are skipped, so such properties also keep their defaults.
                    if (columns[info.Name] != null && !row.IsNull(info.Name))
                        info.SetValue(result, row[info.Name], null);
                }
            }
            return result;
        }
    }//end class
}// end namespace
