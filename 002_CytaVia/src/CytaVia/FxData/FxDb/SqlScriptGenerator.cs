/*
 * Builds the column list and the matching VALUES list of an INSERT statement. Both skip
 * auto-increment columns, so the two lists stay aligned.
 */
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace CytaVia.FxData.FxDb
{
    //摘要: 产生常用脚本
    internal sealed class SqlScriptGenerator
    {
        //摘要: 传回插入栏位脚本ex:(name,address,telephone),若栏位有属性为identity将被忽略
        public static string GenerateInsertFields(DataColumnCollection cols)
        {
            // With columns Id (auto-increment), Name and City, this gives "([Name],[City])". The
            // trailing comma is removed before the closing parenthesis is added.
            StringBuilder sbField = new StringBuilder();
            sbField.Append("(");
            foreach (DataColumn col in cols)
            {
                if (col.AutoIncrement)
                    continue;

                sbField.Append("[");
                sbField.Append(col.ColumnName);
                sbField.Append("]");
                sbField.Append(",");
            }

            sbField.Remove(sbField.Length - 1, 1);
            sbField.Append(")");

            return sbField.ToString();
        }

        //摘要: 传回插入值脚本ex:("abc","usa","5622456")
        public static string GenerateInsertValues(DataRow row, DataColumnCollection cols)
        {
            // For the same columns and a row holding abc and usa, this gives "
            // values('abc','usa')", with each value formatted by ParseValueToString.
            StringBuilder sbValue = new StringBuilder();
            sbValue.Append(" values(");
            foreach (DataColumn col in cols)
            {
                if (col.AutoIncrement)
                    continue;

                sbValue.Append(DataColumnConfig.ParseValueToString(row, col));
                sbValue.Append(",");
            }

            sbValue.Remove(sbValue.Length - 1, 1);
            sbValue.Append(")");

            return sbValue.ToString();
        }
    }
}
