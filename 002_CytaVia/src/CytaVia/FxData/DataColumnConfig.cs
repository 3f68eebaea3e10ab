/*
 * Turns one DataRow cell into text for a literal SQL statement, with the form chosen by the
 * column's data type.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;

namespace CytaVia.FxData
{
    public sealed class DataColumnConfig
    {
        public static string ParseValueToString(DataRow r, DataColumn col)
        {
            // DBNull becomes the unquoted keyword NULL. Strings are quoted and any inner quotes
            // are doubled, so O'Brien becomes 'O''Brien'.
            if (r.IsNull(col.ColumnName))
                return "NULL";
            if (col.DataType.Equals(typeof(String)))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("'");
                sb.Append(r[col.ColumnName].ToString().Replace("'", "''"));
                sb.Append("'");
                return sb.ToString();
            }
            else if (col.DataType.Equals(typeof(DateTime)))
            {
                // Dates are quoted and converted with the zh-CN culture's format info after its
                // long date pattern is replaced. All other types use plain ToString.
                CultureInfo ci = new CultureInfo("zh-CN");
                DateTimeFormatInfo dtfi = ci.DateTimeFormat;
                dtfi.LongDatePattern = "yyyy-MM-dd HH:mm:ss";
                StringBuilder sb = new StringBuilder();
                sb.Append("'");
                sb.Append(Convert.ToString(r[col.ColumnName], dtfi));
                sb.Append("'");
                return sb.ToString();
            }
            else
                return r[col.ColumnName].ToString();
        }
    }
}
