/*
 * Opens the pick-a-row dialog and the custom grid as a program would, then drives them through
 * their private controls. Each test starts with no saved column layout and with a data dictionary
 * that titles the Name column. Dialogs are shown modelessly so the test keeps running, and their
 * buttons are clicked with PerformClick. The layout tests close a window, read the settings file
 * back with DataPopFormColumnSettingCollection.DeSerialize, and check that a new window restores
 * it.
 */
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace CytaVia.Controls.Test
{
    /// <summary>
    /// The pick-a-row dialog and its grid, shown under a display as a program shows them.
    /// </summary>
    [TestClass]
    public class DataPopFormTest
    {
        /// <summary>
        /// A fresh table on each call, so a test may change rows or columns without affecting
        /// others. The fourth name starts with digits and a percent sign for the filter tests.
        /// </summary>
        internal static DataTable Fruits()
        {
            DataTable table = new DataTable("Fruit");
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Rows.Add(1, "apple");
            table.Rows.Add(2, "apricot");
            table.Rows.Add(3, "banana");
            table.Rows.Add(4, "50%off");
            return table;
        }

        /// <summary>
        /// Writes an XML file holding one key and value, overwriting any earlier file of that name.
        /// The tests use it for the dialog's header titles and for the grid's column map.
        /// </summary>
        internal static void WriteDictionary(string fileName, string key, string value)
        {
            SerializableDictionary<string, string> dictionary = new SerializableDictionary<string, string>();
            dictionary.Add(key, value);
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
                new XmlSerializer(typeof(SerializableDictionary<string, string>)).Serialize(stream, dictionary);
        }

        /// <summary>
        /// Searches all descendants by control name. A name that is not found makes the index
        /// throw, which fails the test.
        /// </summary>
        internal static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        private static DataPopForm Open(DataTable table, string filterKey)
        {
            // "Fruit" is also the flag the dialog's column layout is saved under, as the layout
            // test reads it back.
            DataPopForm form = new DataPopForm(new Point(20, 30), "Fruit", table, filterKey);
            // Show rather than ShowDialog, so the call returns and the test can drive the form.
            // DoEvents lets the form load and fill its grid.
            form.Show();
            Application.DoEvents();
            return form;
        }

        [TestInitialize]
        public void Initialize()
        {
            // Removes any layout left by an earlier test. File.Delete does nothing when the file
            // is missing.
            File.Delete("DataPopFormColumnCollectionSettings.config");
            WriteDictionary("DataDictionary.config", "Name", "名称");
        }

        [TestMethod]
        public void DataPopForm_FiltersAndReturnsTheSelectedRow()
        {
            DataTable table = Fruits();
            using (DataPopForm form = Open(table, "Name"))
            {
                DataGridView grid = Find<DataGridView>(form, "mDataGridView");
                TextBox query = Find<TextBox>(form, "mQueryTextBox");
                Assert.AreEqual(new Point(20, 30), form.Location);
                // The header title comes from DataDictionary.config, written in Initialize.
                Assert.AreEqual("名称", grid.Columns["Name"].HeaderText);

                // "ap" leaves 2 rows, "50%" leaves only 50%off, and an empty query brings back all
                // 4.
                query.Text = "ap";
                Find<Button>(form, "mQueryButton").PerformClick();
                Assert.AreEqual(2, grid.Rows.Count);
                query.Text = "50%";
                Find<Button>(form, "mQueryButton").PerformClick();
                Assert.AreEqual(1, grid.Rows.Count);
                query.Text = "";
                Find<Button>(form, "mQueryButton").PerformClick();
                Assert.AreEqual(4, grid.Rows.Count);

                // Row 2 is banana. ReturnObject must be that same DataRow of the source table, not
                // a copy.
                grid.CurrentCell = grid.Rows[2].Cells[0];
                Find<Button>(form, "mApplyButton").PerformClick();
                Assert.AreEqual(DialogResult.OK, form.DialogResult);
                Assert.AreSame(table.Rows[2], form.ReturnObject);
            }
        }

        [TestMethod]
        public void DataPopForm_FiltersANumberKeyByEqualityAndCancels()
        {
            // With a number column as the key, "3" keeps only the row whose ID is 3. Text that is
            // not a number gives no rows rather than an error.
            using (DataPopForm form = Open(Fruits(), "ID"))
            {
                DataGridView grid = Find<DataGridView>(form, "mDataGridView");
                Find<TextBox>(form, "mQueryTextBox").Text = "3";
                Find<Button>(form, "mQueryButton").PerformClick();
                Assert.AreEqual(1, grid.Rows.Count);
                Assert.AreEqual("banana", grid.Rows[0].Cells["Name"].Value);
                Find<TextBox>(form, "mQueryTextBox").Text = "apple";
                Find<Button>(form, "mQueryButton").PerformClick();
                Assert.AreEqual(0, grid.Rows.Count);

                // Cancel sets DialogResult.Cancel and leaves ReturnObject null.
                Find<Button>(form, "mCancelButton").PerformClick();
                Assert.AreEqual(DialogResult.Cancel, form.DialogResult);
                Assert.IsNull(form.ReturnObject);
            }
        }

        [TestMethod]
        public void DataPopForm_SavesItsColumnLayoutOnCloseAndRestoresIt()
        {
            using (DataPopForm form = Open(Fruits(), "Name"))
            {
                DataGridView grid = Find<DataGridView>(form, "mDataGridView");
                grid.Columns["Name"].Width = 150;
                grid.Columns["ID"].Visible = false;
                // Closing is what saves the width of 150 and the hidden ID column under "Fruit";
                // the second form must restore both.
                form.Close();
            }

            DataPopFormColumnSettingCollection saved;
            Assert.IsTrue(DataPopFormColumnSettingCollection.DeSerialize("DataPopFormColumnCollectionSettings.config", "Fruit", out saved));

            using (DataPopForm form = Open(Fruits(), "Name"))
            {
                DataGridView grid = Find<DataGridView>(form, "mDataGridView");
                Assert.AreEqual(150, grid.Columns["Name"].Width);
                Assert.IsFalse(grid.Columns["ID"].Visible);
            }
        }

        [TestMethod]
        public void CustomGridView_ShowsMappedTitlesAndKeepsItsLayout()
        {
            // This map file titles the grid's ID column, apart from the dialog's data dictionary.
            WriteDictionary("ColumnMap.Config", "ID", "编号");
            DataPopFormColumnSettingCollection settings = new DataPopFormColumnSettingCollection("FruitGrid");
            // The saved layout lists only ID, width 120 and visible; the test expects Name, which
            // the layout does not list, to be hidden.
            settings.Add(new DataPopFormColumnSetting("ID", 0, 120, true));
            DataPopFormColumnSettingCollection.Serialize(settings, "CustomGridView.config");

            using (Form host = new Form())
            {
                CustomGridView grid = new CustomGridView("FruitGrid");
                grid.Dock = DockStyle.Fill;
                host.Controls.Add(grid);
                grid.DataSource = Fruits();
                host.Show();
                Application.DoEvents();

                Assert.IsTrue(grid.ReadOnly);
                Assert.IsFalse(grid.AllowUserToAddRows);
                Assert.AreEqual("编号", grid.Columns["ID"].HeaderText);
                Assert.AreEqual(120, grid.Columns["ID"].Width);
                Assert.IsFalse(grid.Columns["Name"].Visible);

                // Changed after showing; once the host is disposed, the file must hold 90.
                grid.Columns["ID"].Width = 90;
            }

            DataPopFormColumnSettingCollection saved;
            Assert.IsTrue(DataPopFormColumnSettingCollection.DeSerialize("CustomGridView.config", "FruitGrid", out saved));
            Assert.AreEqual(90, new List<DataPopFormColumnSetting>(saved)[0].ColumnWidth);
        }
    }
}
