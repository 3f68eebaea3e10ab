/*
 * Shows a caller's DataTable in a borderless pop-up grid, lets the user narrow the rows by one key
 * column, and returns the chosen row. The caller gives a screen position, a flag, the table and
 * the key column name, shows the form, and reads ReturnObject after DialogResult.OK. Each time the
 * grid binds, column headers are renamed from a dictionary file and the saved column order, width
 * and visibility for the flag are applied. Width or header-cell changes set a flag, and the layout
 * is saved at close only when that flag is set.
 */
using System;
using System.Data;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace CytaVia.Controls {
    public class DataPopForm: Form {
        
        #region Internal Types
        private struct DataPopFormSetting {
            public string UniqueFlag;
        }
        #endregion
        
        #region 私有常量
        private const string DataPopFormSettingCollectionDataFileName = "DataPopFormColumnCollectionSettings.config";
        private const string DataDictionaryDataFileName = "DataDictionary.config";
        #endregion

        #region 私有字段
        private DataRow mReturnObject;
        /// <summary>
        /// Selects which saved column layout is loaded and saved. It is assigned in the constructor
        /// before the grid is bound, because the binding handlers read it.
        /// </summary>
        private string mUniqueFlag = string.Empty;
        /// <summary>
        /// Set by the width and header-cell change events and read once, in FormClosing.
        /// </summary>
        private bool mIsColumnStyleChanged = false;

        private TextLabelBox mQueryTextBox;
        private Button mQueryButton;
        private Button mApplyButton;
        private Button mCancelButton;
        private TableLayoutPanel mMainLayout;
        private Panel mTopPanel;
        private CustomGridView mDataGridView;
        
        /// <summary>
        /// The grid binds to this view, not to the table. Filtering changes only the view's
        /// RowFilter, so grid row indexes count rows of the view.
        /// </summary>
        private DataView mDataSource = null;
        private string mFilterKeyName = string.Empty;
        /// <summary>
        /// Computed once in the constructor. It decides whether FilterData builds a LIKE prefix
        /// match or an equality match.
        /// </summary>
        private bool mIsFilterKeyString = false;
        #endregion

        #region 构造器
        /// <summary>
        /// Builds the controls only. The data source, flag and key name are left empty.
        /// </summary>
        private DataPopForm() {
            InitializeComponent();
        }

        public DataPopForm(Point startPosition, string uniqueFlag, DataTable dataSource,
                           string filterKeyName) {
            InitializeComponent();

            mUniqueFlag = uniqueFlag;
            Location = startPosition;
            mDataSource = new DataView(dataSource);
            mFilterKeyName = filterKeyName;
            
            mDataGridView.DataSource = mDataSource;
            
            // DataColumnCollection returns null for an unknown name, so a key name that is not in
            // the table makes IsFilterColumnString throw here.
            mIsFilterKeyString = IsFilterColumnString(dataSource, mFilterKeyName);
        }
        #endregion

        #region 属性
        public DataRow ReturnObject {
            get {
                return mReturnObject;
            }
        }
        #endregion

        #region 事件处理方法
        /// <summary>
        /// Headers are mapped before the saved layout is applied, and both run only once the grid
        /// has columns. The saved width, order and visibility are applied last. It runs after each
        /// data binding too, since under Mono the grid makes its columns anew then.
        /// </summary>
        private void mDataGridView_BindingContextChanged(object sender, EventArgs e) {
            MapHeaderText();
            LoadColumnSettings();
        }

        private void mDataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e) {
            mIsColumnStyleChanged = true;
        }

        private void mDataGridView_ColumnHeaderCellChanged(object sender, DataGridViewColumnEventArgs e) {
            mIsColumnStyleChanged = true;
        }

        private void DataPopForm_FormClosing(object sender, FormClosingEventArgs e) {
            // Runs on every close, whether through apply, cancel or anything else.
            if (mIsColumnStyleChanged)
                SaveColumnStyle();
        }

        private void mQueryButton_Click(object sender, EventArgs e) {
            FilterData(mDataSource, mFilterKeyName, mQueryTextBox.Text);
        }

        private void mCancelButton_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.Cancel;
            mReturnObject = null;
            Close();
        }

        private void mApplyButton_Click(object sender, EventArgs e) {
            // With no row selected, the message box shows and the form stays open with its
            // DialogResult unchanged.
            if (!GetReturnObject(out mReturnObject)) {
                MessageBox.Show("请先选择数据");
            } else {
                DialogResult = DialogResult.OK;
                Close();
            }
        }
        #endregion
        
        #region 私有方法
        private bool GetReturnObject(out DataRow returnObject) {
            returnObject = null;

            int index;
            if (!ControlHelper.GetDataGridViewFirstSelectedRowIndex(mDataGridView, out index))
                return false;

            // The grid index is used directly on the view, because the view is the grid's data
            // source and its rows are in the same order.
            returnObject = ((DataRowView)mDataSource[index]).Row;
            return true;
        }

        //载入列设置
        private void LoadColumnSettings() {
            ThrowException.CheckString(mUniqueFlag);
            DataPopFormColumnSettingCollection settingCollection;
            if (DataPopFormColumnSettingCollection.DeSerialize(DataPopFormSettingCollectionDataFileName,
                                                               mUniqueFlag, out settingCollection)) {
                // Saved entries for columns the grid no longer has are skipped. Columns with no
                // entry keep their current style.
                foreach (DataPopFormColumnSetting setting in settingCollection) {
                    DataGridViewColumn column = mDataGridView.Columns[setting.ColumnName];
                    if (column != null) {
                        column.DisplayIndex = setting.DisplayIndex;
                        // A saved width that differs from the current one raises
                        // ColumnWidthChanged. That marks the layout as changed, so it is written
                        // back at close.
                        column.Width = setting.ColumnWidth;
                        column.Visible = setting.Visible;
                    }
                }
            }
        }

        //映射表头信息
        private void MapHeaderText() {
            // The dictionary file is read on every binding event. If the file is missing,
            // FileStream throws out of the event handler.
            Dictionary<string, string> mapDictionary = GetMapDictionary();

            foreach (DataGridViewColumn column in mDataGridView.Columns) {
                // Keys are column names, not header texts. Columns with no key keep their current
                // header.
                if (mapDictionary.ContainsKey(column.Name))
                    column.HeaderText = mapDictionary[column.Name];
            }
        }

        private Dictionary<string, string> GetMapDictionary() {
            using (FileStream stream = new FileStream(DataDictionaryDataFileName, FileMode.Open, FileAccess.Read)) {
                XmlReaderSettings readerSettings = new XmlReaderSettings();
                // A DTD in the file makes the reader throw instead of being processed.
                readerSettings.DtdProcessing = DtdProcessing.Prohibit;
                readerSettings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(stream, readerSettings)) {
                    XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionary<string, string>));
                    return (Dictionary<string, string>)serializer.Deserialize(reader);
                }
            }
        }

        //保存列样式
        private void SaveColumnStyle() {
            ThrowException.CheckString(mUniqueFlag);

            DataPopFormColumnSettingCollection settingCollection = new DataPopFormColumnSettingCollection(mUniqueFlag);
            // Every column is recorded, hidden ones included.
            foreach (DataGridViewColumn column in mDataGridView.Columns)
                settingCollection.Add(new DataPopFormColumnSetting(column.Name, column.DisplayIndex,
                                                                   column.Width, column.Visible));
            
            DataPopFormColumnSettingCollection.Serialize(settingCollection,
                                                               DataPopFormSettingCollectionDataFileName);
        }

        //检查过滤的列是不是字符串
        private bool IsFilterColumnString(DataTable dataSource, string filterKeyName) {
            DataColumn column = dataSource.Columns[filterKeyName];
            // Only an exact string column type counts. Any other type takes the equality path.
            if (column.DataType.Equals(typeof(string)))
                return true;

            return false;
        }

        private void FilterData(DataView dataSource, string filterKeyName, string criteria) {
            string filterString;
            // Null or empty text clears the filter, so every current row shows again.
            if (!string.IsNullOrEmpty(criteria)) {
                if (mIsFilterKeyString)
                    filterString = string.Format("{0} like '{1}%'", filterKeyName, EscapeLikeValue(criteria));
                else
                    // Quoted, the text is one value that the view converts to the key's type.
                    filterString = string.Format("{0} = '{1}'", filterKeyName, criteria.Replace("'", "''"));
            } else
                filterString = string.Empty;

            try {
                dataSource.RowFilter = filterString;
            } catch (EvaluateException) {
                // Text that the key's type cannot hold matches no row.
                dataSource.RowFilter = "false";
            }
            // CurrentRows shows unchanged, added and modified rows and hides deleted ones.
            dataSource.RowStateFilter = DataViewRowState.CurrentRows;
        }

        /// <summary>
        /// Escapes text for a DataView LIKE pattern. A quote is doubled so it stays inside the
        /// literal. The wildcards * and % and the brackets [ ] are each wrapped in brackets so they
        /// match as plain characters. Example: 5*[x] becomes 5[*][[]x[]]. The returned string
        /// always has at least the input's length.
        /// </summary>
        private static string EscapeLikeValue(string value) {
            StringBuilder builder = new StringBuilder(value.Length);
            foreach (char ch in value) {
                switch (ch) {
                    case '\'':
                        builder.Append("''");
                        break;
                    case '*':
                    case '%':
                    case '[':
                    case ']':
                        builder.Append('[').Append(ch).Append(']');
                        break;
                    default:
                        builder.Append(ch);
                        break;
                }
            }
            return builder.ToString();
        }
        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            // Disposes the container only if the designer created one.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// The grid's DataBindingComplete event is wired to the same handler as
        /// BindingContextChanged, so headers and the saved layout are applied again after each
        /// binding. With StartPosition set to Manual, the Location set in the constructor is where
        /// the form opens.
        /// </summary>
        private void InitializeComponent() {
            this.mQueryButton = new System.Windows.Forms.Button();
            this.mApplyButton = new System.Windows.Forms.Button();
            this.mCancelButton = new System.Windows.Forms.Button();
            this.mMainLayout = new System.Windows.Forms.TableLayoutPanel();
            this.mTopPanel = new System.Windows.Forms.Panel();
            this.mQueryTextBox = new CytaVia.Controls.TextLabelBox();
            this.mDataGridView = new CytaVia.Controls.CustomGridView("DataPopForm");
            this.mMainLayout.SuspendLayout();
            this.mTopPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // mQueryButton
            // 
            this.mQueryButton.Location = new System.Drawing.Point(269, 20);
            this.mQueryButton.Name = "mQueryButton";
            this.mQueryButton.Size = new System.Drawing.Size(47, 23);
            this.mQueryButton.TabIndex = 1;
            this.mQueryButton.Text = "查询";
            this.mQueryButton.UseVisualStyleBackColor = true;
            this.mQueryButton.Click += new System.EventHandler(this.mQueryButton_Click);
            // 
            // mApplyButton
            // 
            this.mApplyButton.Location = new System.Drawing.Point(322, 20);
            this.mApplyButton.Name = "mApplyButton";
            this.mApplyButton.Size = new System.Drawing.Size(47, 23);
            this.mApplyButton.TabIndex = 2;
            this.mApplyButton.Text = "确定";
            this.mApplyButton.UseVisualStyleBackColor = true;
            this.mApplyButton.Click += new System.EventHandler(this.mApplyButton_Click);
            // 
            // mCancelButton
            // 
            this.mCancelButton.Location = new System.Drawing.Point(375, 20);
            this.mCancelButton.Name = "mCancelButton";
            this.mCancelButton.Size = new System.Drawing.Size(47, 23);
            this.mCancelButton.TabIndex = 3;
            this.mCancelButton.Text = "取消";
            this.mCancelButton.UseVisualStyleBackColor = true;
            this.mCancelButton.Click += new System.EventHandler(this.mCancelButton_Click);
            // 
            // mMainLayout
            // 
            this.mMainLayout.ColumnCount = 1;
            this.mMainLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mMainLayout.Controls.Add(this.mTopPanel, 0, 0);
            this.mMainLayout.Controls.Add(this.mDataGridView, 0, 1);
            this.mMainLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mMainLayout.Location = new System.Drawing.Point(0, 0);
            this.mMainLayout.Name = "mMainLayout";
            this.mMainLayout.RowCount = 2;
            this.mMainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 64F));
            this.mMainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mMainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.mMainLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.mMainLayout.Size = new System.Drawing.Size(438, 320);
            this.mMainLayout.TabIndex = 4;
            // 
            // mTopPanel
            // 
            this.mTopPanel.Controls.Add(this.mQueryTextBox);
            this.mTopPanel.Controls.Add(this.mCancelButton);
            this.mTopPanel.Controls.Add(this.mQueryButton);
            this.mTopPanel.Controls.Add(this.mApplyButton);
            this.mTopPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mTopPanel.Location = new System.Drawing.Point(3, 3);
            this.mTopPanel.Name = "mTopPanel";
            this.mTopPanel.Size = new System.Drawing.Size(432, 58);
            this.mTopPanel.TabIndex = 0;
            // 
            // mQueryTextBox
            // 
            this.mQueryTextBox.Location = new System.Drawing.Point(80, 22);
            this.mQueryTextBox.Name = "mQueryTextBox";
            this.mQueryTextBox.Size = new System.Drawing.Size(183, 21);
            this.mQueryTextBox.TabIndex = 0;
            this.mQueryTextBox.TextLabel = "查询条件";
            // 
            // mDataGridView
            // 
            this.mDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.mDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mDataGridView.Location = new System.Drawing.Point(3, 67);
            this.mDataGridView.Name = "mDataGridView";
            this.mDataGridView.RowTemplate.Height = 23;
            this.mDataGridView.Size = new System.Drawing.Size(432, 250);
            this.mDataGridView.TabIndex = 1;
            this.mDataGridView.BindingContextChanged += new System.EventHandler(this.mDataGridView_BindingContextChanged);
            this.mDataGridView.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.mDataGridView_BindingContextChanged);
            this.mDataGridView.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.mDataGridView_ColumnWidthChanged);
            this.mDataGridView.ColumnHeaderCellChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.mDataGridView_ColumnHeaderCellChanged);
            // 
            // DataPopForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(438, 320);
            this.Controls.Add(this.mMainLayout);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DataPopForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "DataPopForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DataPopForm_FormClosing);
            this.mMainLayout.ResumeLayout(false);
            this.mTopPanel.ResumeLayout(false);
            this.mTopPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mDataGridView)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
