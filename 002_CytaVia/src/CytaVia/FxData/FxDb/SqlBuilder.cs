/*
 * Turns the pending changes of a DataTable into INSERT, UPDATE and DELETE statement strings. The
 * template table supplies the table name, columns and primary key. The source table has its
 * RowChanging and RowDeleting events hooked. OnSourceRowChange then links each changed or deleted
 * source row to a copy kept in the private m_Edit or m_Del table. Inserts and updates are read
 * from source rows by state, with updates compared against their copy, and deletes come from
 * m_Del. The builder therefore has to be created before the edits it should capture.
 */
using System;
using System.Data;
using System.Text;
using System.Collections;

namespace CytaVia.FxData.FxDb
{
    /// <summary>
    /// 生成SQL语句类
    /// </summary>
    public sealed class SqlBuilder : IDisposable
    {
        #region 数据成员

        /// <summary>
        /// Each of its column names is looked up in the source rows by name, so those columns must
        /// be present there.
        /// </summary>
        readonly DataTable m_Template;
        readonly DataTable m_Source;

        readonly string m_tbName;
        /// <summary>
        /// Links from edited source rows to their copies in m_Edit. ImpUpdateSql finds a row's
        /// earlier values here.
        /// </summary>
        ArrayList m_arEdit;
        /// <summary>
        /// Links from deleted source rows to the copies in m_Del whose key values the DELETE
        /// statements use.
        /// </summary>
        ArrayList m_arDel;
        DataTable m_Edit;
        DataTable m_Del;
        #endregion
        #region 辅助类
        /// <summary>
        /// 数据连接辅助类
        /// </summary>
        class RLink
        {
            DataRow m_source;
            DataRow m_bak;
            /// <summary>
            /// Pairs a live source row with its copy. Both are required, so a null on either side
            /// throws at once.
            /// </summary>
            public RLink(DataRow source, DataRow bak)
            {
                if (source == null)
                    throw new Exception("系统错误：引用的源数据不能为null");
                if (bak == null)
                    throw new Exception("系统错误：引用的目标数据不能为null");
                m_bak = bak;
                m_source = source;
            }
            /// <summary>
            /// 操作的源数据
            /// </summary>
            public DataRow SourceRow
            {
                get { return m_source; }
            }
            /// <summary>
            /// 记录日志的备份
            /// </summary>
            public DataRow BakRow
            {
                get { return m_bak; }
            }
        }

        /// <summary>
        /// Keeps m_Edit and m_Del in step with the source table. It serves both hooked events, and
        /// e.Action tells which case applies.
        /// </summary>
        private void OnSourceRowChange(object sender, DataRowChangeEventArgs e)
        {
            if (e.Action == DataRowAction.Change)
            {
                // Only the first Change event for a row is copied. Later ones find its link and
                // return, so the copy taken then is what ImpUpdateSql compares against.
                foreach (RLink l in m_arEdit)
                {
                    if (e.Row == l.SourceRow)
                        return;
                }

                m_Edit.ImportRow(e.Row);
                // The row just imported is the last one in m_Edit, which is why it is read back at
                // index Count - 1.
                m_arEdit.Add(new RLink(e.Row, m_Edit.Rows[m_Edit.Rows.Count - 1]));
            }
            else if (e.Action == DataRowAction.Delete)
            {
                // A row still in Added state is not recorded, so a row added and then deleted
                // before saving produces no DELETE.
                if (e.Row.RowState == DataRowState.Added)
                    return;
                // An edited row moves from the edit list to the delete list, carrying its copy.
                // The DELETE then uses the key values held in that copy, and no UPDATE is built
                // for the row.
                foreach (RLink l in m_arEdit)
                {
                    if (e.Row == l.SourceRow)
                    {                        
                        m_Del.ImportRow(l.BakRow);
                        m_arDel.Add(new RLink(e.Row, m_Del.Rows[m_Del.Rows.Count - 1]));
                        // Returning right after each Remove keeps the foreach from reading the
                        // list it just changed; the same pattern holds in the branches below.
                        m_arEdit.Remove(l);
                        m_Edit.Rows.Remove(l.BakRow);
                        return;
                    }
                }

                m_Del.ImportRow(e.Row);
                m_arDel.Add(new RLink(e.Row, m_Del.Rows[m_Del.Rows.Count - 1]));
            }
            else if (e.Action == DataRowAction.Rollback)
            {
                // On a Rollback action the row's delete record is dropped if it has one, otherwise
                // its edit record, so a rejected change produces no statement.
                foreach (RLink l in m_arDel)
                {
                    if (e.Row == l.SourceRow)
                    {
                        m_arDel.Remove(l);
                        m_Del.Rows.Remove(l.BakRow);
                        return;
                    }
                }

                foreach (RLink l in m_arEdit)
                {
                    if (e.Row == l.SourceRow)
                    {
                        m_arEdit.Remove(l);
                        m_Edit.Rows.Remove(l.BakRow);
                        return;
                    }
                }
            }
            else if (e.Action == DataRowAction.Commit)
            {
                // On a Commit action the row's edit record, or failing that its delete record, is
                // dropped. No statement is built for it afterwards.
                foreach (RLink l in m_arEdit)
                {
                    if (l.SourceRow == e.Row)
                    {
                        m_Edit.Rows.Remove(l.BakRow);
                        m_arEdit.Remove(l);
                        return;
                    }
                }

                foreach (RLink l in m_arDel)
                {
                    if (l.SourceRow == e.Row)
                    {
                        m_Del.Rows.Remove(l.BakRow);
                        m_arDel.Remove(l);
                        return;
                    }
                }
            }
        }

        #endregion

        #region 构造

        public SqlBuilder(DataTable tbTemplate, DataTable tbSource)
        {
            if (tbTemplate == null)
                throw new Exception("模板数据不能为null");
            if (tbSource == null)
                throw new Exception("处理的数据源不能为null");

            m_Template = tbTemplate;
            m_Source = tbSource;
            // Clone copies the source schema without rows, so imported source rows fit both
            // private tables.
            m_Edit = tbSource.Clone();
            m_Del = tbSource.Clone();
            m_tbName = tbTemplate.TableName;
            m_arDel = new ArrayList();
            m_arEdit = new ArrayList();

            // Both events go to one handler, which tells them apart by e.Action.
            tbSource.RowChanging += new DataRowChangeEventHandler(OnSourceRowChange);
            tbSource.RowDeleting += new DataRowChangeEventHandler(OnSourceRowChange);
        }
        #endregion

        #region 公共代码
        /// <summary>
        /// 生成INSERT SQL 语句
        /// </summary>
        /// <param name="dv"></param>
        /// <returns></returns>
        private string[] ImpInsertSql(DataView dv)
        {
            // The array is sized to the view's row count and filled in view order, one statement
            // per added row.
            string[] ss = new string[dv.Count];
            UInt32 seq = 0;   //序列号

            DataColumnCollection cols = m_Template.Columns;
            //  Insert Into TableName (Field1,Field2….) Values (Value1,Value2,….)
            string strFormat = SqlScriptGenerator.GenerateInsertFields(cols);
            StringBuilder builder = new StringBuilder();
            foreach (DataRowView drv in dv)
            {
                // The same buffer is cleared and reused for each row instead of being recreated.
                builder.Remove(0, builder.Length);
                builder.Append("Insert Into ");
                builder.Append(m_tbName);
                builder.Append(strFormat);
                builder.Append(SqlScriptGenerator.GenerateInsertValues(drv.Row, cols));
                ss[seq++] = builder.ToString();
            }//end foreach

            return ss;
        }
        /// <summary>
        /// 生成UPDATE SQL 语句
        /// </summary>
        /// <param name="dv"></param>
        /// <returns></returns>
        private string[] ImpUpdateSql(DataView dv)
        {
            // UPDATE needs key columns for its WHERE clause, so a template without a primary key
            // throws before any statement is built.
            if (!(m_Template.PrimaryKey.Length > 0))
                throw new Exception("处理的数据源的主键信息不能为空");

            string[] ss = new string[dv.Count];
            UInt32 seq = 0; //序列号

            DataColumnCollection cols = m_Template.Columns;
            //  update 表名 set 字段1=内容1,字段2=内容2      where  (field1=xx) and (field2=yy)
            StringBuilder builder = new StringBuilder();
            DataColumn[] keys = m_Template.PrimaryKey;

            foreach (DataRowView drv in dv)
            {
                builder.Remove(0, builder.Length);
                builder.Append("Update ");
                builder.Append(m_tbName);
                builder.Append(" set ");

                DataRow origRowSet = null;
                // The whole edit list is scanned and the last link to this row wins. A modified
                // row with no link, such as one changed before this builder hooked the table,
                // throws.
                foreach (RLink rl in m_arEdit)
                {
                    if (drv.Row.Equals(rl.SourceRow))
                        origRowSet = rl.BakRow;
                }
                if (origRowSet == null)
                    throw new Exception("系统错误：数据更新时没有找到原数据");

                UInt32 modifyCount = 0; //修改字段计数器
                foreach (DataColumn col in cols)
                {
                    // Only columns whose value differs from the copy go into the SET list. Equals
                    // is used for the comparison, so DBNull against DBNull counts as unchanged.
                    if (!(drv.Row[col.ColumnName].Equals(origRowSet[col.ColumnName])))
                    {
                        modifyCount++;
                        builder.Append(col.ColumnName);
                        builder.Append("=");
                        builder.Append(DataColumnConfig.ParseValueToString(drv.Row, col));
                        builder.Append(",");
                    }
                }
                // A row whose values all match its copy gives no statement and takes no slot in
                // the array.
                if (modifyCount == 0)
                    continue;//此条无需生成sql
                // Drops the trailing comma of the SET list: "a=1,b=2," becomes "a=1,b=2".
                builder.Remove(builder.Length - 1, 1);

                builder.Append(" where ");
                // Key values come from the copy rather than the current row, so a row whose key
                // was edited is still matched by the key it had before.
                foreach (DataColumn colKey in keys)
                {
                    builder.Append(colKey.ColumnName);
                    builder.Append("=");
                    builder.Append(DataColumnConfig.ParseValueToString(origRowSet, colKey));
                    builder.Append(" and ");
                }
                // Removes four of the five characters of the last " and ": "id=5 and " becomes
                // "id=5 ".
                builder.Remove(builder.Length - 5, 4);
                ss[seq++] = builder.ToString();
            }//end foreach
            // Trims slots left unused by skipped rows. For example, with three modified rows of
            // which one is unchanged, the array shrinks from 3 to 2.
            if (seq != dv.Count)
            {
                Array.Resize(ref ss, (int)seq);
            }

            return ss;
        }
        /// <summary>
        /// 生成DELETE SQL 语句
        /// </summary>
        /// <param name="dv"></param>
        /// <returns></returns>
        private string[] ImpDeleteSql(DataView dv)
        {
            if (!(m_Template.PrimaryKey.Length > 0))
                throw new Exception("处理的数据源的主键信息不能为空");
            string[] ss = new string[dv.Count];
            UInt32 seq = 0;
            StringBuilder builder = new StringBuilder();
            DataColumn[] keys = m_Template.PrimaryKey;

            foreach (DataRowView drv in dv)
            {
                builder.Remove(0, builder.Length);
                builder.Append("Delete ");
                builder.Append(m_tbName);
                builder.Append(" Where ");
                // The WHERE clause tests every primary key column against the values held in the
                // m_Del copy.
                foreach (DataColumn col in keys)
                {
                    builder.Append(col.ColumnName);
                    builder.Append("=");
                    builder.Append(DataColumnConfig.ParseValueToString(drv.Row, col));
                    builder.Append(" and ");
                }
                builder.Remove(builder.Length - 5, 4);
                ss[seq++] = builder.ToString();
            }
            return ss;
        }
        #endregion
        #region 用户函数
        /// <summary>
        /// 生成INSERT SQL 语句
        /// </summary>
        /// <returns></returns>
        public string[] CreateInsertSql()
        {
            using (DataView dv = new DataView(m_Source))
            {
                // Only rows in Added state become INSERTs.
                dv.RowStateFilter = DataViewRowState.Added;

                if (dv.Count == 0)
                {
                    return new string[0];
                }

                return ImpInsertSql(dv);
            }
        }
        /// <summary>
        /// 生成INSERT SQL 语句
        /// </summary>
        /// <param name="strfilter">用于过虑处理某行数据</param>
        /// <returns></returns>
        public string[] CreateInsertSql(string strfilter)
        {
            using (DataView dv = new DataView(m_Source))
            {
                try
                {
                    dv.RowStateFilter = DataViewRowState.Added;
                    // The filter narrows the added rows further. An invalid filter expression is
                    // rethrown wrapped in a new exception carrying the original text.
                    dv.RowFilter = strfilter;
                }
                catch (Exception e)
                {
                    throw new Exception("系统错误" + e.ToString());
                }
                if (dv.Count == 0)
                {
                    return new string[0];
                }

                return ImpInsertSql(dv);
            }
        }

        /// <summary>
        /// 生成UPDATE SQL 语句
        /// </summary>
        /// <returns></returns>
        public string[] CreateUpdateSql()
        {
            using (DataView dv = new DataView(m_Source))
            {
                // ModifiedCurrent selects modified rows with their current values, which
                // ImpUpdateSql compares with the stored copies.
                dv.RowStateFilter = DataViewRowState.ModifiedCurrent;

                if (dv.Count == 0)
                {
                    return new string[0];
                }

                return ImpUpdateSql(dv);
            }
        }
        /// <summary>
        /// 生成Update SQL 语句
        /// </summary>
        /// <param name="strfilter"></param>
        /// <returns></returns>
        public string[] CreateUpdateSql(string strfilter)
        {
            using (DataView dv = new DataView(m_Source))
            {
                dv.RowStateFilter = DataViewRowState.ModifiedCurrent;
                // Unlike the insert overload, an invalid filter here is not wrapped and surfaces
                // as the view throws it.
                dv.RowFilter = strfilter;
                if (dv.Count <= 0)
                {
                    return new string[0];
                }

                return ImpUpdateSql(dv);
            }
        }
        /// <summary>
        /// 生成DELETE SQL 语句
        /// </summary>
        /// <returns></returns>
        public string[] CreateDeleteSql()
        {
            // Deletes are built from the copies in m_Del rather than from the source table.
            using (DataView dv = new DataView(m_Del))
            {
                if (dv.Count == 0)
                {
                    return new string[0];
                }

                return ImpDeleteSql(dv);
            }
        }
        /// <summary>
        /// 生成DELETE SQL 语句
        /// </summary>
        /// <param name="strfilter"></param>
        /// <returns></returns>
        public string[] CreateDeleteSql(string strfilter)
        {
            using (DataView dv = new DataView(m_Del))
            {
                dv.RowFilter = strfilter;

                if (dv.Count <= 0)
                {
                    return new string[0];
                }

                return ImpDeleteSql(dv);
            }
        }
        #endregion

        #region 实现IDisposable接口
        /// <summary>
        /// This is an explicit implementation, so Dispose is reachable only through an IDisposable
        /// reference, as in a using block. Removing the handlers stops the source from driving this
        /// builder, and then both private tables are disposed.
        /// </summary>
        void IDisposable.Dispose()
        {
            m_Source.RowChanging -= new DataRowChangeEventHandler(OnSourceRowChange);
            m_Source.RowDeleting -= new DataRowChangeEventHandler(OnSourceRowChange);
            if (m_Edit != null)
                m_Edit.Dispose();
            if (m_Del != null)
                m_Del.Dispose();
        }
        #endregion
    }
}
