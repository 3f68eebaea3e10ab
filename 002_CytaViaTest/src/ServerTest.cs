/*
 * Integration tests that run the data classes against the database named by the ConnectionString
 * app setting. ClassInitialize creates and fills Person and connects the process-wide
 * SqlDbConFactory, which later tests reach through Instance. Each other test creates its own
 * tables with Execute, which opens a separate SqlConnection outside the library. Reads go through
 * GetConRead. Writes go through GetConWrite, SqlTransManagerForSingleTable, DBContext operations
 * and CommandBase subclasses. Several tests check that failures add lines to the log file named
 * after the executable.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Resources;
using CytaVia.Data;
using CytaVia.Data.Command;
using CytaVia.FxData.FxDb;
using CytaVia.FxIO;
using DAL.Common;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace CytaVia.Test
{
    /// <summary>
    /// The data classes against the SQL Server stand-in that build.sh starts.
    /// </summary>
    [TestClass]
    public class ServerTest
    {
        /// <summary>
        /// Read once, when the class loads. The raw connections, the Connect arguments and the
        /// DBContext constructors that take a string all use it.
        /// </summary>
        private static readonly string ConnectionString = ConfigurationManager.AppSettings["ConnectionString"];
        /// <summary>
        /// The outcome of the failing Connect in ClassInitialize and the log length on either side
        /// of it, kept so that Connect_FailureIsLogged_ThenReadsThroughConRead can assert on them.
        /// </summary>
        private static bool mFailedConnect;
        private static int mLogLinesAfterFailure;
        private static int mLogLinesBefore;

        private static string LogFile
        {
            get { return QuickFile.GetCurrentExeName() + ".txt"; }
        }

        /// <summary>
        /// Returns zero when the log does not exist yet, so a first failure still shows up as
        /// growth.
        /// </summary>
        private static int LogLines()
        {
            return File.Exists(LogFile) ? File.ReadAllLines(LogFile).Length : 0;
        }

        /// <summary>
        /// Opens and disposes its own connection for each statement, independent of the factory,
        /// for setup SQL only.
        /// </summary>
        private static void Execute(string sql)
        {
            using (SqlConnection con = new SqlConnection(ConnectionString))
            {
                con.Open();
                SqlCommand cmd = con.CreateCommand();
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the first column of the first row, and throws if the query returns no rows.
        /// Tests compare the result with int literals, so count(*) must come back as a boxed int.
        /// </summary>
        private static object Scalar(string sql)
        {
            return SqlDbConFactory.Instance().GetConRead().GetData(sql).Rows[0][0];
        }

        /// <summary>
        /// The factory connects once per process: the failing Connect must come first.
        /// </summary>
        [ClassInitialize]
        public static void ClassInitialize(TestContext context)
        {
            // ID is generated, so the insert names only the other columns. Ann gets ID 1 and Bob
            // ID 2, which the reader and FindPerson lookups rely on, and Bob's NULL Born reads
            // back as DBNull.
            Execute("CREATE TABLE Person (ID INTEGER PRIMARY KEY AUTOINCREMENT, Name nvarchar(50) NOT NULL, Price decimal(10,2), Born datetime, Active bit)");
            Execute("INSERT INTO Person (Name, Price, Born, Active) VALUES ('Ann', 12.5, '2001-02-03 04:05:06', 1), ('Bob', 3, NULL, 0)");

            mLogLinesBefore = LogLines();
            // With no database and these credentials, Connect is expected to return false. The log
            // is counted just before and just after the call.
            mFailedConnect = !SqlDbConFactory.Connect("127.0.0.1", null, "sa", "sa");
            mLogLinesAfterFailure = LogLines();

            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(ConnectionString);
            // Asserting here stops the class at setup if the configured server cannot be reached.
            Assert.IsTrue(SqlDbConFactory.Connect(builder.DataSource, builder.InitialCatalog, builder.UserID, builder.Password));
        }

        [TestMethod]
        public void Connect_FailureIsLogged_ThenReadsThroughConRead()
        {
            Assert.IsTrue(mFailedConnect);
            Assert.IsTrue(mLogLinesAfterFailure > mLogLinesBefore);

            // Columns come back as typed values: decimal Price, DateTime Born, bool Active, and
            // NULL as DBNull.Value.
            DataTable table = SqlDbConFactory.Instance().GetConRead().GetData("SELECT Name, Price, Born, Active FROM Person ORDER BY ID");
            Assert.AreEqual(2, table.Rows.Count);
            Assert.AreEqual("Ann", table.Rows[0]["Name"]);
            Assert.AreEqual(12.5m, table.Rows[0]["Price"]);
            Assert.AreEqual(new DateTime(2001, 2, 3, 4, 5, 6), table.Rows[0]["Born"]);
            Assert.AreEqual(true, table.Rows[0]["Active"]);
            Assert.AreEqual(DBNull.Value, table.Rows[1]["Born"]);

            // GetConRead also has an overload that takes an int. The reader it returns is disposed
            // by the using block.
            using (SqlDataReader reader = SqlDbConFactory.Instance().GetConRead(5).GetDataReader("SELECT Name FROM Person WHERE ID = 2"))
            {
                Assert.IsTrue(reader.Read());
                Assert.AreEqual("Bob", reader.GetString(0));
            }
        }

        /// <summary>
        /// GetProcedure needs only a name and a value for each parameter, which is all this class
        /// supplies.
        /// </summary>
        private class NameParameter : IParameter
        {
            public string ParameterName { get; set; }
            public object Value { get; set; }
        }

        [TestMethod]
        public void GetProcedure_RunsTheProcedureWithItsParameters()
        {
            // The procedure filters Person by name. With @Name set to Bob it returns one row, ID
            // 2.
            Execute("CREATE PROCEDURE FindPerson @Name nvarchar(50) AS SELECT ID, Name FROM Person WHERE Name = @Name");

            DataTable result = SqlDbConFactory.Instance().GetConRead().GetProcedure("FindPerson",
                new IParameter[] { new NameParameter { ParameterName = "@Name", Value = "Bob" } });

            // The result table is named after the procedure.
            Assert.AreEqual("FindPerson", result.TableName);
            Assert.AreEqual(1, result.Rows.Count);
            Assert.AreEqual(2, result.Rows[0]["ID"]);
        }

        [TestMethod]
        public void GetTbTemplate_GivesColumnsKeyAndIdentity()
        {
            // The template has no rows but carries the server schema: the primary key, the
            // identity column as AutoIncrement, CLR column types, and nvarchar(50) as MaxLength
            // 50.
            DataTable template = SqlDbConFactory.Instance().GetConRead().GetTbTemplate("Person");

            Assert.AreEqual(0, template.Rows.Count);
            CollectionAssert.AreEqual(new[] { "ID" }, Array.ConvertAll(template.PrimaryKey, c => c.ColumnName));
            Assert.IsTrue(template.Columns["ID"].AutoIncrement);
            Assert.AreEqual(typeof(int), template.Columns["ID"].DataType);
            Assert.AreEqual(typeof(string), template.Columns["Name"].DataType);
            Assert.AreEqual(50, template.Columns["Name"].MaxLength);
            Assert.AreEqual(typeof(decimal), template.Columns["Price"].DataType);
            Assert.AreEqual(typeof(DateTime), template.Columns["Born"].DataType);
            Assert.AreEqual(typeof(bool), template.Columns["Active"].DataType);
        }

        [TestMethod]
        public void ConWrite_CommitsAndReportsFailedStatements()
        {
            Execute("CREATE TABLE Note (ID int PRIMARY KEY, Text nvarchar(20))");
            IConWrite write = SqlDbConFactory.Instance().GetConWrite();

            // Inside a transaction, BeginTrans, Modify and EndTrans report success as a bool.
            Assert.IsTrue(write.BeginTrans());
            Assert.IsTrue(write.Modify("INSERT INTO Note (ID, Text) VALUES (1, 'one')"));
            Assert.IsTrue(write.EndTrans());
            Assert.AreEqual(1, Scalar("SELECT count(*) FROM Note"));

            // In the second transaction, a failing statement returns false and adds to the log,
            // and an UPDATE that matches no row also returns false. A later good insert still
            // returns true, but EndTrans returns false and row 2 is not kept, so the count stays
            // at 1.
            int logLines = LogLines();
            write = SqlDbConFactory.Instance().GetConWrite(5);
            Assert.IsTrue(write.BeginTrans());
            Assert.IsFalse(write.Modify("INSERT INTO NoSuchTable VALUES (1)"));
            Assert.IsTrue(LogLines() > logLines);
            Assert.IsFalse(write.Modify("UPDATE Note SET Text = 'none' WHERE ID = 99"));
            Assert.IsTrue(write.Modify("INSERT INTO Note (ID, Text) VALUES (2, 'two')"));
            Assert.IsFalse(write.EndTrans());
            Assert.AreEqual(1, Scalar("SELECT count(*) FROM Note"));

            // On a fresh writer with no BeginTrans, Modify throws a plain Exception instead of
            // returning false.
            Assert.ThrowsExactly<Exception>(() => SqlDbConFactory.Instance().GetConWrite().Modify("DELETE FROM Note"));
        }

        [TestMethod]
        public void SqlConWrite_OverAClosedConnection_ThrowsItsResourceText()
        {
            ResourceManager strings = new ResourceManager("CytaVia.Strings", typeof(SqlConWrite).Assembly);

            // The constructor refuses a connection that was never opened. The expected message is
            // Sql_InputConError from the library's CytaVia.Strings resources.
            Exception ex = Assert.ThrowsExactly<Exception>(() => new SqlConWrite(new SqlConnection(ConnectionString)));

            Assert.AreEqual(strings.GetString("Sql_InputConError"), ex.Message);
        }

        [TestMethod]
        public void TransManager_SavesInsertsUpdatesAndDeletes()
        {
            Execute("CREATE TABLE Item (ID INTEGER PRIMARY KEY AUTOINCREMENT, Name nvarchar(20), Qty int)");
            Execute("INSERT INTO Item (Name, Qty) VALUES ('keep', 1), ('change', 2), ('drop', 3)");
            // The template comes first so the key and identity are in place before Fill. TableName
            // is set because generated SQL uses the DataTable's name.
            DataTable items = SqlDbConFactory.Instance().GetConRead().GetTbTemplate("Item");
            items.TableName = "Item";
            new SqlDataAdapter("SELECT * FROM Item ORDER BY ID", ConnectionString).Fill(items);

            // This sets up one change of each kind: change is Modified, drop is Deleted, and new
            // is Added with its ID left to the identity.
            items.Rows[1]["Qty"] = 20;
            items.Rows[2].Delete();
            DataRow added = items.NewRow();
            added["Name"] = "new";
            added["Qty"] = 4;
            items.Rows.Add(added);

            using (SqlConnection con = new SqlConnection(ConnectionString))
            {
                con.Open();
                SqlTransManagerForSingleTable manager = new SqlTransManagerForSingleTable(con);
                manager.AddTable(items);
                Assert.IsTrue(manager.Execute());
            }

            // After a successful Execute the changes are accepted by default, so GetChanges
            // returns null.
            Assert.IsNull(items.GetChanges());
            DataTable saved = SqlDbConFactory.Instance().GetConRead().GetData("SELECT Name, Qty FROM Item ORDER BY ID");
            // drop is gone, and new follows change in ID order.
            CollectionAssert.AreEqual(new object[] { "keep", "change", "new" }, new[] { saved.Rows[0][0], saved.Rows[1][0], saved.Rows[2][0] });
            Assert.AreEqual(20, saved.Rows[1]["Qty"]);
        }

        [TestMethod]
        public void TransManager_KeepsChangesWhenAcceptChangesIsOff()
        {
            Execute("CREATE TABLE Tag (ID int PRIMARY KEY, Name nvarchar(20))");
            DataTable tags = SqlDbConFactory.Instance().GetConRead().GetTbTemplate("Tag");
            tags.TableName = "Tag";
            tags.Rows.Add(1, "a");

            using (SqlConnection con = new SqlConnection(ConnectionString))
            {
                con.Open();
                SqlTransManagerForSingleTable manager = new SqlTransManagerForSingleTable(con);
                // With AcceptChangesAfterSuccessAction off, the row keeps its Added state after
                // the commit even though it was written.
                manager.AcceptChangesAfterSuccessAction = false;
                manager.AddTable(tags);
                Assert.IsTrue(manager.Execute());
            }

            Assert.AreEqual(DataRowState.Added, tags.Rows[0].RowState);
            Assert.AreEqual(1, Scalar("SELECT count(*) FROM Tag"));

            // A row deleted and added again under the same key is saved.
            tags.AcceptChanges();
            tags.Rows[0].Delete();
            // Key 1 now has one Deleted and one Added row. Reading back b shows the delete ran
            // before the insert, since the primary key would refuse a second ID 1.
            tags.Rows.Add(1, "b");
            using (SqlConnection con = new SqlConnection(ConnectionString))
            {
                con.Open();
                SqlTransManagerForSingleTable manager = new SqlTransManagerForSingleTable(con);
                manager.AddTable(tags);
                Assert.IsTrue(manager.Execute());
            }
            Assert.AreEqual("b", Scalar("SELECT Name FROM Tag"));
        }

        #region DBContext

        public class Member
        {
            public int ID { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Each operation names its table in the base constructor, adds its values with
        /// AddParameter or AddKey, and runs one statement. The tests expect each statement to
        /// return the affected row count, 1.
        /// </summary>
        public class MemberOperation : OperationBase
        {
            public MemberOperation() : base("Member")
            {
            }

            public int Add(int id, string name)
            {
                AddParameter("ID", "ID", id);
                AddParameter("Name", "Name", name);
                return Insert();
            }

            public int Rename(int id, string name)
            {
                AddKey("ID", "KeyID", id);
                AddParameter("Name", "Name", name);
                return Update();
            }

            public int Remove(int id)
            {
                AddKey("ID", "ID", id);
                return Delete();
            }
        }

        /// <summary>
        /// A reader takes its SELECT in the constructor. ToList and First run that query and map
        /// each row through ConvertObject, and AddParameter narrows the query. First returns null
        /// when no row matches.
        /// </summary>
        public class MemberReader : ObjectBaseReader<Member>
        {
            public MemberReader() : base("SELECT ID, Name FROM Member")
            {
            }

            public List<Member> All()
            {
                return ToList();
            }

            public Member Find(int id)
            {
                AddParameter("ID", "ID", id);
                return First();
            }

            /// <summary>
            /// Reads columns by position, so it depends on the column order of the base SELECT: ID,
            /// then Name.
            /// </summary>
            protected override Member ConvertObject(SqlDataReader reader)
            {
                return new Member { ID = reader.GetInt32(0), Name = reader.GetString(1) };
            }
        }

        [TestMethod]
        public void DBContext_WritesInATransactionAndReadsObjects()
        {
            Execute("CREATE TABLE Member (ID int PRIMARY KEY, Name nvarchar(20))");

            // CreateOperation gives each call a new operation in the context's transaction. After
            // Commit, Ann is removed and Bob is renamed, leaving only ID 2, named Rob.
            using (DBContext context = new DBContext())
            {
                context.BeginTrans();
                Assert.AreEqual(1, context.CreateOperation<MemberOperation>().Add(1, "Ann"));
                Assert.AreEqual(1, context.CreateOperation<MemberOperation>().Add(2, "Bob"));
                Assert.AreEqual(1, context.CreateOperation<MemberOperation>().Rename(2, "Rob"));
                Assert.AreEqual(1, context.CreateOperation<MemberOperation>().Remove(1));
                context.Commit();
            }

            using (DBContext context = new DBContext(ConnectionString))
            {
                Assert.AreEqual("Rob", context.CreateReader<MemberReader>().Find(2).Name);
                Assert.IsNull(context.CreateReader<MemberReader>().Find(1));

                // Inside the open transaction the reader sees the uncommitted Cat, so there are
                // two rows. After Rollback only Rob remains.
                context.BeginTrans();
                context.CreateOperation<MemberOperation>().Add(3, "Cat");
                Assert.AreEqual(2, context.CreateReader<MemberReader>().All().Count);
                context.Rollback();
                Assert.AreEqual(1, context.CreateReader<MemberReader>().All().Count);
            }

            using (SqlConnection con = new SqlConnection(ConnectionString))
            {
                con.Open();
                // The context can also wrap a caller's connection and transaction. The later count
                // of 2 shows that Commit on the context committed Dan.
                SqlTransaction trans = con.BeginTransaction();
                using (DBContext context = new DBContext(con, trans))
                {
                    context.CreateOperation<MemberOperation>().Add(4, "Dan");
                    context.Commit();
                }
            }
            using (DBContext context = new DBContext(ConnectionString))
                Assert.AreEqual(2, context.CreateReader<MemberReader>().All().Count);
        }

        #endregion

        #region Typed queries

        /// <summary>
        /// SqlContract supplies the base SELECT, and [Map] marks the properties that the typed
        /// queries fill from result columns.
        /// </summary>
        public class ProductEntity : IDBContractEntity
        {
            [Map]
            public int ID { get; set; }

            [Map]
            public string Name { get; set; }

            public string SqlContract
            {
                get { return "SELECT ID, Name FROM Product"; }
            }
        }

        /// <summary>
        /// Exposes CommandBase's query methods so the test can run them on one open connection.
        /// </summary>
        public class ProductCommand : CommandBase
        {
            public ProductCommand(SqlConnection con) : base(con)
            {
            }

            public DataTable Table(Query query)
            {
                return ExecuteAndGetDataTable(query);
            }

            public object One(Query query)
            {
                return ExecuteAndGetObject(query);
            }

            public Array Many(Query query)
            {
                return ExecuteAndGetObjects(query);
            }

            public int Add(int id, string name)
            {
                // Returns the affected row count, which is 1 for a single insert.
                return ExecuteNonQuery(null, "INSERT INTO Product (ID, Name) VALUES (@ID, @Name)",
                    new[] { new SqlParameter("@ID", id), new SqlParameter("@Name", name) });
            }
        }

        [TestMethod]
        public void Command_RunsTypedQueries()
        {
            Execute("CREATE TABLE Product (ID int PRIMARY KEY, Name nvarchar(20))");
            using (SqlConnection con = new SqlConnection(ConnectionString))
            {
                con.Open();
                ProductCommand command = new ProductCommand(con);
                Assert.AreEqual(1, command.Add(1, "apple"));
                command.Add(2, "apricot");
                command.Add(3, "banana");

                // A Query's parameters join one command only, so each run builds its own.
                Func<Query> byPrefix = () =>
                {
                    Query query = new Query(new ProductEntity());
                    // LikeLeft writes Name LIKE @Name+'%', so ap matches apple and apricot. The
                    // column name is the parameter name without @. The cast to object selects the
                    // overload that takes an operator.
                    query.Add("@Name", (object)"ap", QueryOperator.LikeLeft);
                    return query;
                };
                // Many returns an array of the entity type, filled from the [Map] columns.
                ProductEntity[] products = (ProductEntity[])command.Many(byPrefix());
                CollectionAssert.AreEquivalent(new[] { "apple", "apricot" }, Array.ConvertAll(products, p => p.Name));
                Assert.AreEqual(2, command.Table(byPrefix()).Rows.Count);

                Query byId = new Query(new ProductEntity());
                // With no operator, the condition is an equality.
                byId.Add("@ID", 3);
                Assert.AreEqual("banana", ((ProductEntity)command.One(byId)).Name);

                Query none = new Query(new ProductEntity());
                // The three-argument Add names the column and the parameter separately. No row has
                // ID 9, so One returns null.
                none.Add("ID", "@Missing", 9);
                Assert.IsNull(command.One(none));

                // The prefix query matches two rows, and One throws on it.
                Assert.ThrowsExactly<Exception>(() => command.One(byPrefix()));
            }
        }

        #endregion
    }
}
