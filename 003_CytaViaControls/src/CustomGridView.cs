/*
 * A read-only DataGridView that lays out its columns from saved settings and replaces header texts
 * from a name-to-title map file. The constructor loads both the column settings for the given name
 * and the title map once. Each time the binding context changes or a data binding completes,
 * ApplyColumnSetting hides every column, then shows, orders and sizes those named in the settings,
 * then renames headers. When a column's width changes, its setting is updated from the column and
 * the whole collection is written back to the config file. A flag set during ApplyColumnSetting
 * keeps the grid's own width changes from being saved.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace CytaVia.Controls
{
    public class CustomGridView : DataGridView
    {
        private const string customGridViewConfigFile = "CustomGridView.config";
        private const string columnMap = "ColumnMap.Config";
        readonly Dictionary<string, string> mTitleSettingMap;
        /// <summary>
        /// Either field stays null when its load failed, and ApplyColumnSetting then skips that
        /// step.
        /// </summary>
        readonly DataPopFormColumnSettingCollection mColumnSetting;

        /// <summary>
        /// 正在设置column setting.
        /// </summary>
        bool mIsPopulatingColumnSetting = false;

        /// <summary>
        /// Load failures are shown in a message box instead of propagating, so the grid is still
        /// built, just without the settings that failed.
        /// </summary>
        public CustomGridView(string colSettingName)
        {
            if (DesignMode)
                return;

            try
            {
                ThrowException.CheckString(colSettingName);

                //
                // 得到颜色和标题的字典
                //
                if (false == GetTitleSettingDic(out mTitleSettingMap))
                    throw new Exception("Get title setting of the column failed.");
                //
                // 得到原来设置的列和记录的列的宽度设置
                //
                if (false == GetColumnSetting(colSettingName, out mColumnSetting))
                    throw new Exception("Get column setting of the column failed.");
            }
            catch (Exception e)
            {                
                MessageBox.Show(e.ToString());
            }
        }

        protected override void InitLayout()
        {
            base.InitLayout();
            RowHeadersWidth = 10;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToOrderColumns = false;
            ReadOnly = true;
        }

        protected override void OnBindingContextChanged(EventArgs e)
        {
            base.OnBindingContextChanged(e);
            ApplyColumnSetting();
        }

        /// <summary>
        /// Under Mono the grid makes its columns anew after each binding, so the layout and titles
        /// are applied again once a binding completes.
        /// </summary>
        protected override void OnDataBindingComplete(DataGridViewBindingCompleteEventArgs e)
        {
            base.OnDataBindingComplete(e);
            ApplyColumnSetting();
        }

        /// <summary>
        /// mIsPopulatingColumnSetting is true only while this method runs; the finally block clears
        /// it even when a step throws, since otherwise every later user width change would be
        /// ignored.
        /// </summary>
        private void ApplyColumnSetting()
        {
            try
            {
                mIsPopulatingColumnSetting = true;
                if (mColumnSetting != null)
                    PopulateGridColumn(mColumnSetting);
                if (mTitleSettingMap != null)
                    PopulateGridTitle(mTitleSettingMap);

                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return;
            }
            finally
            {
                mIsPopulatingColumnSetting = false;
            }
        }

        protected override void OnColumnWidthChanged(DataGridViewColumnEventArgs e)
        {
            // Widths set by PopulateGridColumn also raise this event; returning early, before base
            // handling, keeps them from overwriting the stored settings and from rewriting the
            // file once per column.
            if (mIsPopulatingColumnSetting)
                return;

            base.OnColumnWidthChanged(e);

            if (mColumnSetting == null)
                return;
           
            // 更新设置.
            foreach (DataPopFormColumnSetting setting in mColumnSetting)
            {
                // Only the first setting with a matching name is updated, and the column's current
                // order and visibility are stored along with its width.
                if (setting.ColumnName == e.Column.Name)
                {
                    setting.ColumnWidth = e.Column.Width;
                    setting.DisplayIndex = e.Column.DisplayIndex;
                    setting.Visible = e.Column.Visible;
                    break;
                }
            }
            // 按照设置的名字保存.
            DataPopFormColumnSettingCollection.Serialize(mColumnSetting, customGridViewConfigFile);
        }

        private void PopulateGridTitle(Dictionary<string, string> titleSettingMap)
        {
            foreach (DataGridViewColumn col in this.Columns)
            {
                // Columns absent from the map keep their existing header text.
                if (titleSettingMap.ContainsKey(col.Name))
                    col.HeaderText = titleSettingMap[col.Name];
            }
        }
        // 隐藏column，便于以后的开发.
        private void PopulateGridColumn(DataPopFormColumnSettingCollection colSettings)
        {
            // Every column is hidden first, so a column with no setting stays hidden; for example,
            // bound columns A, B and C with settings for A and C show only A and C.
            foreach (DataGridViewColumn col in this.Columns)
            {
                col.Visible = false;
            }
            // 隐藏以后，改变设置.
            foreach (DataPopFormColumnSetting setting in colSettings)
            {
                DataGridViewColumn col = this.Columns[setting.ColumnName];
                // Settings that name a column the grid does not have are skipped.
                if (col != null)
                {
                    col.DisplayIndex = setting.DisplayIndex;
                    col.Width = setting.ColumnWidth;
                    col.Visible = setting.Visible;
                }
            }
        }

        /// <summary>
        /// Any failure while reading gives false and a null collection instead of an exception.
        /// </summary>
        public static bool GetColumnSetting(string columnSettingName, out DataPopFormColumnSettingCollection colSettings)
        {
            try
            {
                DataPopFormColumnSettingCollection.DeSerialize(customGridViewConfigFile,
                    columnSettingName,
                    out colSettings);
                return true;
            }
            catch
            {
                colSettings = null;
                return false;
            }
        }

        public static bool GetTitleSettingDic(out Dictionary<string, string> titleSettingMap)
        {
            try
            {
                // The map file is opened by a relative name, so it is looked up in the process's
                // current directory.
                using (FileStream stream = new FileStream(columnMap,
                    FileMode.Open, FileAccess.Read))
                {
                    System.Xml.Serialization.XmlSerializer xml = new System.Xml.Serialization.XmlSerializer(typeof(SerializableDictionary<string, string>));
                    titleSettingMap = (Dictionary<string, string>)xml.Deserialize(stream);
                }
                return true;
            }
            catch
            {
                titleSettingMap = null;
                return false;
            }
        }
    }    
}
