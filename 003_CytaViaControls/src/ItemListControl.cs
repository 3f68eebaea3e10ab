/*
 * A pick-list control that shows rows in a grid, filters them as the pinyin box text changes, and
 * lets the user pick one by typing its row number. Subclasses supply the column setting name, the
 * schema, the search and the handling of the chosen row through the virtual methods. The
 * constructor calls these virtual methods, so they run before a derived constructor body. Enter in
 * the pinyin box moves to the number box, and Enter there selects the row, passes it to
 * SetSelectData and raises OnFocusLeave.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace CytaVia.Controls
{
    public partial class ItemListControl : UserControl
    {
        private CustomGridView mItemGrid;
        public FocusLeave OnFocusLeave;
        #region 数据绑定
        protected virtual string GetColumnSettingName()
        {
            throw new Exception("The method or operation is not implemented.");
        }
        protected virtual DataView GetSchema()
        {
            return null;
        }
        #endregion
        public ItemListControl()
        {
            InitializeComponent();
            if (DesignMode == true) return;
            // Any exception while building the grid, including from the base GetColumnSettingName,
            // is shown in a message box, and mItemGrid then stays null.
            try
            {
                mItemGrid = new CustomGridView(GetColumnSettingName());
                mItemGrid.Dock = DockStyle.Fill;
                this.mMainPanel.Controls.Add(mItemGrid);
                mItemGrid.DataSource = GetSchema();
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.ToString());
            }
        }
        protected virtual DataView SearchData(DataView bindingData,string pym)
        {
            return bindingData;
        }
        /// <summary>
        /// haveValue is true when the entered row number is above zero.
        /// </summary>
        public delegate void FocusLeave(bool haveValue);
        /// <summary>
        /// 设置选择的行号
        /// </summary>
        /// <param name="rowNumber"></param>
        private void SetCurrentRow(int rowNumber)
        {
            // rowNumber is 1-based, so SetCurrentRow(1) selects grid row index 0 in the first
            // displayed scrolling column.
            mItemGrid.CurrentCell = mItemGrid.Rows[rowNumber -1].Cells[mItemGrid.FirstDisplayedScrollingColumnIndex];
            mItemGrid.CurrentCell.OwningRow.Selected = true;
        }
        private DataView BindingData
        {
            // Casts whatever DataSource holds, so this is the view SearchData last returned, or
            // the schema view.
            get { return (DataView)mItemGrid.DataSource; }
        }


        #region Get
        /// <summary>
        /// 选择项目
        /// </summary>
        /// <param name="itemContract"></param>
        /// <returns></returns>
        public bool GetSelectedSfxm(ref object itemContract)
        {
            if (mItemGrid.CurrentRow == null)
            {
                itemContract = null;
                return false;
            }
            try
            {
                // The runtime type of the passed-in itemContract chooses the target type, so a
                // null argument throws here and is caught, giving null and false.
                itemContract = CytaVia.Data.ObjectConverter.FillRowToObject(((DataRowView)mItemGrid.CurrentRow.DataBoundItem).Row, itemContract.GetType(), true);
                return true;
            }
            catch
            {
                itemContract = null;
                return false;
            }
        }
        #endregion
        #region 事件
        #region 按键消息
        #region UI事件
        private void mainLayout_Enter(object sender, EventArgs e)
        {
            this.mPymTextBox.Select();
        }
        #endregion
        #region 拼音输入款
        private void mPymTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {

                // An empty grid pre-fills 0 and a non-empty one pre-fills 1, so a second Enter
                // picks the first row.
                if (this.mItemGrid.Rows.Count == 0)
                    mSelectedTextBox.Value = 0;
                else
                    mSelectedTextBox.Value = 1;
                mSelectedTextBox.Select();
            }
        }
        #endregion
        #region 拼音输入款
        private void mPymTextBox_TextChanged(object sender, EventArgs e)
        {
            DataView resultDataView = this.SearchData(this.BindingData,this.mPymTextBox.Text);
            // The grid is rebound only when SearchData returns a different view, so the base
            // version leaves the grid as it is.
            if (resultDataView != BindingData)
                mItemGrid.DataSource = resultDataView;
            mItemGrid.EndEdit();
            if (BindingData.Count > 0)
                this.SetCurrentRow(1);
        }
        #endregion
        #region 数据选择输入款
        private void mSelectedTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // For example, 5 with three rows shows the message and keeps focus here; 0 skips
                // selection but still raises OnFocusLeave(false).
                if (this.mSelectedTextBox.Value > BindingData.Count)
                {
                    MessageBox.Show("选择的行号超界，请重新输入");
                    this.mSelectedTextBox.Select();
                    return;
                }
                if (this.mSelectedTextBox.Value > 0)
                {
                    this.SetCurrentRow((int)mSelectedTextBox.Value);
                    this.SetSelectData((DataRowView)mItemGrid.SelectedRows[0].DataBoundItem);
                }
                if (OnFocusLeave != null)
                    OnFocusLeave(mSelectedTextBox.Value > 0);
            }
        }
        protected virtual void SetSelectData(DataRowView dataRowView)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion
        #endregion

        #endregion
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Focus given to the control as a whole is passed on to the pinyin box.
            this.mPymTextBox.Focus();
        }
    }
}
