/*
 * Drives the library's controls inside real forms, the way a user would. Key presses go through
 * the protected OnKeyDown, and Application.DoEvents lets queued window messages run before each
 * assertion. Private fields are reached by their control names through DataPopFormTest.Find. The
 * tests cover the typed filter and row-number pick of ItemListControl, where the labels of
 * TextLabelBox and NumericTextBox are placed, the sort and unsort of SortedBindingList, and
 * KeyController.IsSpace.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CytaVia.Data;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace CytaVia.Controls.Test
{
    [TestClass]
    public class ControlsTest
    {
        /// <summary>
        /// Its [Map] properties are what GetSelectedSfxm fills from the picked row; the test reads
        /// ID back from it.
        /// </summary>
        public class Fruit
        {
            [Map]
            public int ID { get; set; }

            [Map]
            public string Name { get; set; }
        }

        /// <summary>
        /// A pick list over the fruits, filtered by the start of the name.
        /// </summary>
        private class FruitList : ItemListControl
        {
            /// <summary>
            /// Each list gets its own copy of the shared fruit rows: apple, apricot, banana and
            /// 50%off.
            /// </summary>
            private readonly DataTable mFruits = DataPopFormTest.Fruits();
            public DataRowView Selected;

            protected override string GetColumnSettingName()
            {
                return "FruitList";
            }

            protected override DataView GetSchema()
            {
                return mFruits.DefaultView;
            }

            protected override DataView SearchData(DataView bindingData, string pym)
            {
                DataView view = new DataView(mFruits);
                view.RowFilter = string.Format("Name LIKE '{0}%'", pym);
                return view;
            }

            protected override void SetSelectData(DataRowView dataRowView)
            {
                Selected = dataRowView;
            }
        }

        /// <summary>
        /// Raises the box's KeyDown for Enter, as the key would.
        /// </summary>
        private static void PressEnter(Control box)
        {
            box.Focus();
            // GetMethod on Control finds the virtual OnKeyDown, so Invoke runs the most derived
            // override, for example NumericTextBox's, which parses the typed text before Enter is
            // handled. DoEvents then lets any posted messages finish.
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(Keys.Enter) });
            Application.DoEvents();
        }

        [TestMethod]
        public void ItemListControl_FiltersByCodeAndSelectsByRowNumber()
        {
            using (Form host = new Form())
            {
                FruitList list = new FruitList();
                host.Controls.Add(list);
                host.Show();
                List<bool> leaves = new List<bool>();
                list.OnFocusLeave = haveValue => leaves.Add(haveValue);
                // The grid is looked up as the first child of the list's main panel.
                DataGridView grid = (DataGridView)DataPopFormTest.Find<Panel>(list, "mMainPanel").Controls[0];
                TextBox code = DataPopFormTest.Find<TextBox>(list, "mPymTextBox");
                NumericTextBox row = DataPopFormTest.Find<NumericTextBox>(list, "mSelectedTextBox");

                // "ap" matches apple and apricot, so 2 rows remain and the first one is made
                // current.
                code.Text = "ap";
                Application.DoEvents();
                Assert.AreEqual(2, grid.Rows.Count);
                Assert.AreEqual(0, grid.CurrentRow.Index);

                // Enter in the code box moves the 1-based number of the current row into the row
                // box.
                PressEnter(code);
                Assert.AreEqual(1, row.Value);

                // Row 2 of the filtered view is apricot. The same pick is then copied into a Fruit
                // through GetSelectedSfxm, giving ID 2.
                row.Text = "2";
                PressEnter(row);
                Assert.AreEqual("apricot", list.Selected["Name"]);
                object fruit = new Fruit();
                Assert.IsTrue(list.GetSelectedSfxm(ref fruit));
                Assert.AreEqual(2, ((Fruit)fruit).ID);

                row.Text = "0";
                PressEnter(row);
                // Expects exactly two focus-leave calls so far, true and then false, after the row
                // 0 entry.
                CollectionAssert.AreEqual(new[] { true, false }, leaves);

                // Nothing starts with "kiwi", so Enter leaves no row to number and the row box
                // reads 0.
                code.Text = "kiwi";
                PressEnter(code);
                Assert.AreEqual(0, row.Value);
            }
        }

        [TestMethod]
        public void LabelBoxes_ShowTheirLabelBesideThemAndSelectOnFocus()
        {
            using (Form host = new Form())
            {
                // The two boxes take different paths on purpose. The text box has its label before
                // it joins the form, so adding it makes the label. The number box joins first and
                // gets its label afterwards, so the Label setter builds it against the known
                // parent.
                TextLabelBox text = new TextLabelBox();
                text.Location = new System.Drawing.Point(80, 10);
                text.TextLabel = "查询条件";
                host.Controls.Add(text);
                NumericTextBox number = new NumericTextBox();
                host.Controls.Add(number);
                number.Location = new System.Drawing.Point(80, 40);
                number.TextLabel = "行号";
                host.Show();

                // The labels come in the order they were added to the form, so the text box's
                // label is first.
                Label[] labels = host.Controls.OfType<Label>().ToArray();
                Assert.AreEqual(2, labels.Length);
                Label textLabel = labels[0];
                Assert.AreEqual("查询条件", textLabel.Text);
                // A label spans from x 0 up to the control's Left, so here its Right is 80, equal
                // to Left, and its Top matches.
                Assert.IsTrue(textLabel.Right <= text.Left && textLabel.Top == text.Top);
                Label numberLabel = labels[1];
                Assert.AreEqual("行号", numberLabel.Text);
                Assert.IsTrue(numberLabel.Right <= number.Left && numberLabel.Top == number.Top);

                // Focus leaves the text box and comes back so that entering it selects all five
                // characters of "apple".
                text.Text = "apple";
                number.Focus();
                text.Focus();
                Application.DoEvents();
                Assert.AreEqual(5, text.SelectionLength);
            }
        }

        private class Item
        {
            public string Name { get; set; }
        }

        [TestMethod]
        public void SortedBindingList_SortsAndRestoresTheFirstOrder()
        {
            // The item with no Name is sorted as if its Name were the smallest, before "a".
            Item b = new Item { Name = "b" }, none = new Item(), a = new Item { Name = "a" };
            SortedBindingList<Item> list = new SortedBindingList<Item>(new List<Item> { b, none, a });
            IBindingList binding = list;
            PropertyDescriptor name = TypeDescriptor.GetProperties(typeof(Item))["Name"];

            binding.ApplySort(name, ListSortDirection.Ascending);
            CollectionAssert.AreEqual(new[] { none, a, b }, list);
            Assert.IsTrue(binding.IsSorted);
            // While a sort is on, the list refuses adds and removes; after RemoveSort, AllowNew is
            // true again.
            Assert.IsFalse(binding.AllowNew);
            Assert.IsFalse(binding.AllowRemove);

            binding.ApplySort(name, ListSortDirection.Descending);
            CollectionAssert.AreEqual(new[] { b, a, none }, list);
            Assert.AreEqual(ListSortDirection.Descending, binding.SortDirection);
            Assert.AreEqual(name, binding.SortProperty);

            binding.RemoveSort();
            // RemoveSort brings back the order the list was built with, not the last sorted order.
            CollectionAssert.AreEqual(new[] { b, none, a }, list);
            Assert.IsNull(binding.SortProperty);
            Assert.IsTrue(binding.AllowNew);
        }

        [TestMethod]
        public void KeyController_IsSpaceWithAnyModifier()
        {
            // Space still counts with Shift held.
            Assert.IsTrue(KeyController.IsSpace(new KeyEventArgs(Keys.Space | Keys.Shift)));
            Assert.IsFalse(KeyController.IsSpace(new KeyEventArgs(Keys.Enter)));
        }
    }
}
