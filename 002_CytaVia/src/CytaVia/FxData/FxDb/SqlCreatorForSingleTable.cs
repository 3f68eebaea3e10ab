/*
 * Generates literal UPDATE, DELETE and INSERT statements, one per changed row, from the pending
 * changes of one DataTable. Update and delete need the table's primary key for their WHERE clauses
 * and throw without one; insert does not. Values are formatted inline by
 * DataColumnConfig.ParseValueToString, and the insert column and value lists come from
 * SqlScriptGenerator.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

namespace CytaVia.FxData.FxDb
{
    public sealed class SqlCreatorForSingleTable
    {
        DataTable mSourceTable;

        public SqlCreatorForSingleTable(DataTable sourceTable)
        {
            //检查合法性
            if (sourceTable == null)
                throw new Exception(Strings.Sql_NullTable);

            this.mSourceTable = sourceTable;
        }

        bool PrimaryKeyValidate()
        {
            // A null or empty PrimaryKey array means no row can be addressed, so both keyed
            // generators reject the table.
            if (this.mSourceTable.PrimaryKey == null || this.mSourceTable.PrimaryKey.Length == 0)
                return false; //没有Primary Key,将不能产生正确的脚本
            else
                return true;
        }

        //摘要: 传回修改脚本，以栏位的Primary key为修改条件
        public string[] GetUpdateSql()
        {
            if (!PrimaryKeyValidate())
                throw new Exception(Strings.Sql_NoPrimaryKey_Update);

            // GetChanges returns a separate table holding only the modified rows, or null when
            // there are none. Edits to these rows do not touch the source table.
            DataTable tb = this.mSourceTable.GetChanges(DataRowState.Modified);
            if (tb == null || tb.Rows.Count == 0)
                return new string[0];

            string[] sqlArr = new string[tb.Rows.Count];
            StringBuilder sbSql = new StringBuilder();
            DataColumn[] key = this.mSourceTable.PrimaryKey;

            int i = 0;
            foreach (DataRow row in tb.Rows)
            {
                sbSql.Remove(0, sbSql.Length);
                sbSql.Append("Update [");
                sbSql.Append(this.mSourceTable.TableName);
                sbSql.Append("] set ");
                // Every non-auto-increment column is set, key columns included, so a changed key
                // is written with its new value.
                foreach (DataColumn col in this.mSourceTable.Columns)
                {
                    if (col.AutoIncrement)
                        continue;

                    sbSql.Append(col.ColumnName);
                    sbSql.Append("=");
                    sbSql.Append(DataColumnConfig.ParseValueToString(row, col));
                    sbSql.Append(",");
                }
                sbSql.Remove(sbSql.Length - 1, 1); //去掉最后的逗号ex. (a,b,c,d,)

                sbSql.Append(" where ");
                // Rejecting changes on the copy restores the original values, so the WHERE clause
                // matches the row as it is stored. If Id went from 5 to 6, the statement sets Id=6
                // where Id=5.
                row.RejectChanges();
                foreach (DataColumn col in key)
                {
                    sbSql.Append(col.ColumnName);
                    sbSql.Append("=");
                    sbSql.Append(DataColumnConfig.ParseValueToString(row, col));
                    sbSql.Append(" and ");
                }
                // Removing four characters, starting five from the end, drops " and" but keeps the
                // final space, so "a=1 and b=2 and " becomes "a=1 and b=2 ".
                sbSql.Remove(sbSql.Length - 5, 4);//去掉最后的" and "

                sqlArr[i] = sbSql.ToString();
                i++;
            }

            return sqlArr;
        }


        //摘要: 传回删除脚本
        //　参数: 以栏位的Primary key为删除条件
        public string[] GetDeleteSql()
        {
            if (!PrimaryKeyValidate())
                throw new Exception(Strings.Sql_NoPrimaryKey_Del);

            DataTable tb = this.mSourceTable.GetChanges(DataRowState.Deleted);
            if (tb == null || tb.Rows.Count == 0)
                return new string[0];

            // Deleted rows refuse column access. Rejecting changes on the copy brings them back as
            // unchanged rows that still hold their original values.
            tb.RejectChanges();  //必须调用RejectChanges否则已删除的行无法读取栏位值
            string[] sqlArr = new string[tb.Rows.Count];
            int i = 0;
            StringBuilder sbSql = new StringBuilder();
            DataColumn[] key = this.mSourceTable.PrimaryKey;
            foreach (DataRow row in tb.Rows)
            {
                sbSql.Remove(0, sbSql.Length);
                sbSql.Append("Delete [");
                sbSql.Append(this.mSourceTable.TableName);
                sbSql.Append("] Where ");
                foreach (DataColumn col in key)
                {
                    sbSql.Append(col.ColumnName);
                    sbSql.Append("=");
                    sbSql.Append(DataColumnConfig.ParseValueToString(row, col));
                    sbSql.Append(" and ");
                }
                sbSql.Remove(sbSql.Length - 5, 4);//去掉最后的" and "

                sqlArr[i] = sbSql.ToString();
                i++;
            }

            return sqlArr;
        }

        //摘要: 传回新增脚本，需注意若Table与后台的storeproc或是写死的sql 其结构不一致而会有错误
        public string[] GetInsertSql()
        {
            // No primary key is needed here. Auto-increment columns are left out for the database
            // to fill.
            DataTable tb = this.mSourceTable.GetChanges(DataRowState.Added);
            if (tb == null || tb.Rows.Count == 0)
                return new string[0];

            string[] sqlArr = new string[tb.Rows.Count];
            DataColumnCollection cols = this.mSourceTable.Columns;
            // The field list is built once and reused for every row. GenerateInsertValues skips
            // the same columns in the same order, so the field and value counts line up.
            string valExceptIdentityF = SqlScriptGenerator.GenerateInsertFields(cols);
            StringBuilder sbSql = new StringBuilder();
            int i = 0;
            foreach (DataRow row in tb.Rows)
            {
                sbSql.Remove(0, sbSql.Length);
                sbSql.Append("Insert Into [");
                sbSql.Append(this.mSourceTable.TableName);
                sbSql.Append("]");
                sbSql.Append(valExceptIdentityF);
                sbSql.Append(SqlScriptGenerator.GenerateInsertValues(row, cols)); //这个值的栏位个数必须等于上个方法传出的栏位个数

                sqlArr[i] = sbSql.ToString();
                i++;
            }

            return sqlArr;
        }

    }
}
