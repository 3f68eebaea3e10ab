/*
 * Saves the pending changes of one or more DataTables over an open SqlConnection. Execute first
 * generates all statements for every added table. It then runs them in order inside a SqlConWrite
 * transaction. Finally it accepts the tables' changes, but only when every statement succeeded and
 * the flag allows it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace CytaVia.FxData.FxDb
{
    //摘要: 实现指定的数据库连接作为单一DataTable的交易进行同批sql执行
    public sealed class SqlTransManagerForSingleTable
    {
        //摘要: 指定一个已开始之连接
        public SqlTransManagerForSingleTable(SqlConnection con)
        {
            // The connection must already be open. A closed or null connection is rejected here
            // rather than later in Execute.
            if (con == null || con.State != ConnectionState.Open)
                throw new Exception(Strings.Sql_InputConError);

            mCon = con;
        }

        SqlConnection mCon; //数据库连接
        List<DataTable> mTableList = new List<DataTable>();

        //摘要: 有DataTable Update,Delete,Insert等状态脚本 交易执行过后 是否自动AcceptChanges，默认是true，省去调用User AcceptChanges
        public bool AcceptChangesAfterSuccessAction
        {
            get { return mAcceptChangesAfterSuccessAction; }
            set { mAcceptChangesAfterSuccessAction = value; }
        }

        bool mAcceptChangesAfterSuccessAction = true; //数据交易成功之后,是否进行调用AcceptChanges

        //摘要: 加入一个作为脚本建立基础的Table
        public void AddTable(DataTable tb)
        {
            if (tb == null) throw new Exception(Strings.Sql_NullTable);

            // Tables are not checked for duplicates, so adding the same table twice generates its
            // statements twice.
            mTableList.Add(tb);
        }

        //摘要: 当有必要重写SaveData时需调用此方法
        public bool Execute()
        {
            List<string> sqlCmdList = new List<string>();
            foreach (DataTable tb in mTableList)
            {
                // All statements are built before the transaction starts. A table without a
                // primary key therefore throws from GetUpdateSql even if it only has inserts, and
                // no statement is sent.
                String[] sqls = GetGenerateSqls(tb);
                AddToList(sqlCmdList, sqls);
            }

            SqlConWrite con = new SqlConWrite(mCon);
            try
            {
                con.BeginTrans();

                foreach (string sql in sqlCmdList)
                {
                    // The first statement that Modify reports as failed stops the run with false.
                    // AcceptChanges is then skipped, so the tables keep their pending changes.
                    if (!con.Modify(sql)) return false;
                }
            }
            finally
            {
                con.EndTrans();
                con.Dispose();

            }
            if (!mAcceptChangesAfterSuccessAction)
                return true;

            //Call DataTable AcceptChanges;
            foreach (DataTable tb in mTableList)
            {
                tb.AcceptChanges();
            }

            return true;
        }

        //摘要: 传回一个用于修改DataTable的脚本
        string[] GetGenerateSqls(DataTable tb)
        {
            //修改条件为PK,需确保DataTable已正确设置
            SqlCreatorForSingleTable sm = new SqlCreatorForSingleTable(tb);
            string[] sqlArrInsert = sm.GetInsertSql();
            string[] sqlArrUpdate = sm.GetUpdateSql();
            string[] sqlArrDelete = sm.GetDeleteSql();

            //合并delete,update,insert sql
            string[] sqlArr = new String[sqlArrInsert.Length + sqlArrUpdate.Length + sqlArrDelete.Length];
            // Within each table the order is deletes, then updates, then inserts. With 2, 1 and 3
            // statements, they fill indexes 0-1, 2 and 3-5.
            if (sqlArrDelete.Length > 0) sqlArrDelete.CopyTo(sqlArr, 0);
            if (sqlArrUpdate.Length > 0) sqlArrUpdate.CopyTo(sqlArr, sqlArrDelete.Length);
            if (sqlArrInsert.Length > 0) sqlArrInsert.CopyTo(sqlArr, sqlArrDelete.Length + sqlArrUpdate.Length);

            return sqlArr;
        }

        //摘要: 加脚本
        void AddToList(List<string> sqlList, string[] sqls)
        {
            if (sqls == null || sqls.Length == 0) return;

            foreach (string sql in sqls)
            {
                sqlList.Add(sql);
            }
        }
    }

}
