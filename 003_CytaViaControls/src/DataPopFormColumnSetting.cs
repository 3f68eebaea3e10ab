namespace CytaVia.Controls
{
    /// <summary>
    /// The saved order, width and visibility of one grid column.
    /// </summary>
    public class DataPopFormColumnSetting
    {
        /// <summary>
        /// For the XML serializer.
        /// </summary>
        public DataPopFormColumnSetting()
        {
        }

        public DataPopFormColumnSetting(string columnName, int displayIndex, int columnWidth, bool visible)
        {
            ColumnName = columnName;
            DisplayIndex = displayIndex;
            ColumnWidth = columnWidth;
            Visible = visible;
        }

        public string ColumnName { get; set; }

        public int DisplayIndex { get; set; }

        public int ColumnWidth { get; set; }

        public bool Visible { get; set; }
    }
}
