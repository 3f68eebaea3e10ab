/*
 * Tests that copy DataTable rows into objects, keep objects in an XML file by ID, write and read a
 * dictionary as XML, and write text, log, XML and update-script output through QuickFile. The file
 * tests work in the current directory. They either delete their file first or measure the log
 * before writing, so leftover content from earlier runs does not change the outcome.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using CytaVia.Data;
using CytaVia.FxIO;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace CytaVia.Test
{
    /// <summary>
    /// Objects from rows, objects in XML files, and QuickFile.
    /// </summary>
    [TestClass]
    public class ObjectsTest
    {
        /// <summary>
        /// FillRowToObject fills only the properties marked [Map]. Note has no [Map], so it stays
        /// null.
        /// </summary>
        public class Person
        {
            [Map]
            public int ID { get; set; }

            [Map]
            public string Name { get; set; }

            public string Note { get; set; }
        }

        private static DataTable People()
        {
            DataTable table = new DataTable("People");
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Rows.Add(1, "Ann");
            // Bob's Name is DBNull, which ConvertDataTable later turns into a null Note.
            table.Rows.Add(2, DBNull.Value);
            return table;
        }

        [TestMethod]
        public void FillRowToObject_SetsMappedProperties()
        {
            Person person = (Person)ObjectConverter.FillRowToObject(People().Rows[0], typeof(Person), true);

            Assert.AreEqual(1, person.ID);
            Assert.AreEqual("Ann", person.Name);
            Assert.IsNull(person.Note);
        }

        [TestMethod]
        public void FillRowToObject_MissingMappedColumn_ThrowsOnlyWhenConstrained()
        {
            DataTable table = People();
            table.Columns.Remove("Name");

            // With the third argument true, a [Map] property whose column is missing throws. With
            // false that property is skipped and ID is still filled.
            Assert.ThrowsExactly<Exception>(() => ObjectConverter.FillRowToObject(table.Rows[0], typeof(Person), true));
            Assert.AreEqual(1, ((Person)ObjectConverter.FillRowToObject(table.Rows[0], typeof(Person), false)).ID);
        }

        [TestMethod]
        public void ConvertDataTable_BuildsOneObjectPerRowThroughTheBinds()
        {
            // ConvertDataTable maps through explicit binds from column to property, not through
            // [Map]. With only ID bound, Note stays null.
            ConvertDataTable convert = new ConvertDataTable(People(), typeof(Person));
            convert.AddBind("ID", "ID");
            object[] first = convert.GetObjects();

            Assert.AreEqual(2, first.Length);
            Assert.AreEqual(2, ((Person)first[1]).ID);
            Assert.IsNull(((Person)first[0]).Note);
            // A second GetObjects call with no new bind returns the same array instance. The next
            // AddBind yields a rebuilt array, so the cached result lasts only until the binds
            // change.
            Assert.AreSame(first, convert.GetObjects());

            convert.AddBind("Name", "Note");
            object[] second = convert.GetObjects();
            // Column Name is bound to property Note: Ann's row fills Note, and the DBNull in Bob's
            // row gives null.
            Assert.AreEqual("Ann", ((Person)second[0]).Note);
            Assert.IsNull(((Person)second[1]).Note);
        }

        [TestMethod]
        public void ObjectsManager_KeepsManyObjectsInOneFile()
        {
            string file = Path.GetFullPath("objects.xml");
            // Deleting the file first means the manager starts with no IDs. Writing id a twice
            // replaces its first entry, so the file ends up holding a and b.
            File.Delete(file);
            ObjectsManager manager = new ObjectsManager(file);
            manager.Write("a", new Person { ID = 1, Name = "Ann" });
            manager.Write("b", new Person { ID = 2, Name = "Bob" });
            manager.Write("a", new Person { ID = 3, Name = "Cat" });

            // A second manager on the same path reads what the first one wrote, and an ID that was
            // never written reads as null.
            ObjectsManager reopened = new ObjectsManager(file);
            CollectionAssert.AreEquivalent(new[] { "a", "b" }, reopened.ObjectIDs);
            Assert.AreEqual("Cat", ((Person)reopened.Read("a", typeof(Person))).Name);
            Assert.AreEqual("Bob", ((Person)reopened.Read("b", typeof(Person))).Name);
            Assert.IsNull(reopened.Read("c", typeof(Person)));
        }

        [TestMethod]
        public void SerializableDictionary_WritesAndReadsXml()
        {
            SerializableDictionary<string, int> dictionary = new SerializableDictionary<string, int>();
            dictionary.Add("one", 1);
            dictionary.Add("two", 2);
            XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionary<string, int>));
            StringWriter text = new StringWriter();
            serializer.Serialize(text, dictionary);

            SerializableDictionary<string, int> read = (SerializableDictionary<string, int>)serializer.Deserialize(new StringReader(text.ToString()));

            // AreEquivalent compares the key-value pairs without regard to order.
            CollectionAssert.AreEquivalent(dictionary, read);
        }

        [TestMethod]
        public void QuickFile_WritesTextLogsXmlAndUpdateScripts()
        {
            File.Delete("quick.txt");
            QuickFile.AppendToFile("quick.txt", "one");
            // Each string, whether passed alone or in an array, becomes its own line, appended
            // after any existing content.
            QuickFile.AppendToFile("quick.txt", new[] { "two", "three" });
            CollectionAssert.AreEqual(new[] { "one", "two", "three" }, File.ReadAllLines("quick.txt"));

            string log = QuickFile.GetCurrentExeName() + ".txt";
            // The log may already hold lines from other tests or earlier runs, so the count is
            // measured relative to its length before.
            int before = File.Exists(log) ? File.ReadAllLines(log).Length : 0;
            QuickFile.LogToFile("entry");
            QuickFile.LogToFile(new[] { "a", "b" });
            string[] lines = File.ReadAllLines(log);
            // The two calls add nine lines for three strings, so LogToFile writes more than the
            // text alone. The text of the first call is its second line.
            Assert.AreEqual(before + 9, lines.Length);
            Assert.AreEqual("entry", lines[before + 1]);

            DataTable people = People();
            QuickFile.DataToXmlFile("people.xml", people);
            XmlDocument xml = new XmlDocument();
            xml.Load("people.xml");
            // The root element and each row element take the table name, People. Each column
            // element records its CLR type name in a type attribute.
            Assert.AreEqual("Ann", xml.SelectSingleNode("/People/People[1]/Name").InnerText);
            Assert.AreEqual("System.Int32", xml.SelectSingleNode("/People/People[1]/ID/@type").Value);

            // AcceptChanges marks both rows unchanged, so only the Name edit counts.
            // DataTableToUpdateScript writes to the same log, and the last five lines are: a
            // header, the row index, each column as a SQL literal, and an end marker.
            people.AcceptChanges();
            people.Rows[0]["Name"] = "Anna";
            Assert.IsTrue(QuickFile.DataTableToUpdateScript(people));
            lines = File.ReadAllLines(log);
            CollectionAssert.AreEqual(new[] { "new update script", "row 0", "ID=1", "Name='Anna'", "new update script end" },
                new ArraySegment<string>(lines, lines.Length - 5, 5).ToArray());
        }
    }
}
