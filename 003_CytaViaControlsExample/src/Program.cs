/*
 * Runs a small window that shows both pickers of the controls library over one four-row fruit
 * table. A FruitList fills the window: it filters by the typed start of a name and picks a row by
 * its number. A button at the bottom opens DataPopForm at the button and waits for OK or cancel.
 * Each pick, or a cancel, is printed to the console, so results show only when the program runs
 * with one.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace CytaVia.Controls.Example
{
    /// <summary>
    /// Type the start of a name, Enter, then a row number and Enter to pick from the list; the
    /// button picks from DataPopForm instead. Each pick is printed.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Built once and shared by the list and the dialog, so the ID and Name columns must stay
        /// as they are for both console lines to find their values.
        /// </summary>
        internal static readonly DataTable Fruits = BuildFruits();

        private static DataTable BuildFruits()
        {
            DataTable table = new DataTable("Fruit");
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Rows.Add(1, "apple");
            table.Rows.Add(2, "apricot");
            table.Rows.Add(3, "banana");
            table.Rows.Add(4, "cherry");
            return table;
        }

        [STAThread]
        public static void Main()
        {
            Application.Run(new MainForm());
        }
    }

    public class FruitList : ItemListControl
    {
        protected override string GetColumnSettingName()
        {
            return "FruitList";
        }

        protected override DataView GetSchema()
        {
            return Program.Fruits.DefaultView;
        }

        protected override DataView SearchData(DataView bindingData, string pym)
        {
            DataView view = new DataView(Program.Fruits);
            // A typed quote is doubled so the filter literal stays closed, and the trailing %
            // makes it a prefix match: "ap" keeps apple and apricot, and "b" keeps banana.
            view.RowFilter = string.Format("Name LIKE '{0}%'", pym.Replace("'", "''"));
            return view;
        }

        protected override void SetSelectData(DataRowView dataRowView)
        {
            Console.WriteLine("List picked: {0} {1}", dataRowView["ID"], dataRowView["Name"]);
        }
    }

    public class MainForm : Form
    {
        public MainForm()
        {
            Text = "CytaVia.Controls";
            ClientSize = new Size(360, 330);

            FruitList list = new FruitList();
            list.Dock = DockStyle.Fill;
            Controls.Add(list);

            Button pick = new Button();
            pick.Text = "选择...";
            pick.Dock = DockStyle.Bottom;
            pick.Click += delegate
            {
                // pick.Location is relative to the form's client area, so the form's PointToScreen
                // gives the screen point the dialog opens at. The using block disposes the dialog
                // after its result and ReturnObject have been read.
                using (DataPopForm form = new DataPopForm(PointToScreen(pick.Location), "Fruit", Program.Fruits, "Name"))
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                        Console.WriteLine("Dialog picked: {0} {1}", form.ReturnObject["ID"], form.ReturnObject["Name"]);
                    else
                        Console.WriteLine("Dialog cancelled");
                }
            };
            Controls.Add(pick);
        }
    }
}
