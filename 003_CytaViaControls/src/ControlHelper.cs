using System.Windows.Forms;

namespace CytaVia.Controls
{
    public static class ControlHelper
    {
        /// <summary>
        /// The lowest row index among the selected rows and cells; false when nothing is selected.
        /// </summary>
        public static bool GetDataGridViewFirstSelectedRowIndex(DataGridView grid, out int index)
        {
            index = -1;
            foreach (DataGridViewCell cell in grid.SelectedCells)
            {
                if (index < 0 || cell.RowIndex < index)
                    index = cell.RowIndex;
            }
            return index >= 0;
        }
    }
}
