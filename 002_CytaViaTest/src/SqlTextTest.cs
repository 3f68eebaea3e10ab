/*
 * Tests that check generated SQL text and literals. They cover how Query builds its WHERE clause
 * and its errors, how SqlBuilder and SqlCreatorForSingleTable turn a DataTable's row changes into
 * INSERT, UPDATE and DELETE statements, and how DataColumnConfig formats values. Expected error
 * messages come from the library's own CytaVia.Strings resources through Strings.
 */
using System;
using System.Data;
using System.Resources;
using System.Text;
using CytaVia.Data.Command;
using CytaVia.FxData;
using CytaVia.FxData.FxDb;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace CytaVia.Test
{
    /// <summary>
    /// SQL text built without a server.
    /// </summary>
    [TestClass]
    public class SqlTextTest
    {
        /// <summary>
        /// Reads the resources from the assembly that holds Query, so the expected messages match
        /// the library's own.
        /// </summary>
        private static readonly ResourceManager Strings = new ResourceManager("CytaVia.Strings", typeof(Query).Assembly);

        private class Employee : IDBContractEntity
        {
            public string SqlContract
            {
                get { return "SELECT * FROM Employee"; }
            }
        }

        /// <summary>
        /// Builds two committed rows, IDs 1 and 2, with ID as the primary key. The identity
        /// argument marks ID as AutoIncrement, and SqlCreatorForSingleTable then leaves it out of
        /// inserts.
        /// </summary>
        private static DataTable EmployeeTable(bool identity)
        {
            DataTable table = new DataTable("Emp");
            DataColumn id = table.Columns.Add("ID", typeof(int));
            id.AutoIncrement = identity;
            table.Columns.Add("Name", typeof(string));
            table.PrimaryKey = new[] { id };
            table.Rows.Add(1, "A");
            table.Rows.Add(2, "B");
            table.AcceptChanges();
            return table;
        }

        [TestMethod]
        public void Query_JoinsItsConditionsToTheContract()
        {
            Query query = new Query(new Employee());
            Assert.AreEqual("SELECT * FROM Employee", query.CommandText);

            // The column name is the parameter name without @. The first condition follows WHERE
            // after two spaces, each later one is joined with AND, and the text ends in a space.
            query.Add("@ID", 5);
            query.Add("@Age", (object)30, QueryOperator.GreatorThan);
            query.Add("Name", "@Name", null);
            query.Add("Name", "@Prefix", "J", QueryOperator.LikeLeft);

            Assert.AreEqual("SELECT * FROM Employee WHERE  ID=@ID AND Age>@Age AND Name=@Name AND Name LIKE @Prefix+'%' ", query.CommandText);
            CollectionAssert.AreEqual(new[] { "@ID", "@Age", "@Name", "@Prefix" }, Array.ConvertAll(query.Params, p => p.ParameterName));
            // A null value is stored on its parameter as DBNull.Value.
            Assert.AreEqual(DBNull.Value, query.Params[2].Value);
            Assert.AreEqual(typeof(Employee), query.EntityType);
        }

        [DataTestMethod]
        [DataRow(QueryOperator.Equal, " C=@P AND")]
        [DataRow(QueryOperator.GreatorThan, " C>@P AND")]
        [DataRow(QueryOperator.LessThan, " C<@P AND")]
        [DataRow(QueryOperator.GreatorAndEqualTo, " C>=@P AND")]
        [DataRow(QueryOperator.LessAndEqualTo, " C<=@P AND")]
        [DataRow(QueryOperator.LikeRight, " C LIKE '%'+@P AND")]
        [DataRow(QueryOperator.LikeLeft, " C LIKE @P+'%' AND")]
        public void Query_WritesEachOperator(QueryOperator queryOperator, string expected)
        {
            StringBuilder sb = new StringBuilder();
            // Each clause is written with a leading space and a trailing AND. The full CommandText
            // in the previous test has no AND after its last condition.
            Query.AppendWhereClause(sb, "C", "@P", queryOperator);
            Assert.AreEqual(expected, sb.ToString());
        }

        [TestMethod]
        public void Query_RejectsBadNamesAndOperators()
        {
            Query query = new Query(new Employee());
            // Each of these throws: a parameter name without @ in the two-argument form, the same
            // in the four-argument form, and an empty name. An unknown operator throws
            // Command_UnhandledEnumeration formatted with its number.
            Assert.ThrowsExactly<Exception>(() => query.Add("ID", 5));
            Assert.ThrowsExactly<Exception>(() => query.Add("Name", "Name", "x", QueryOperator.Equal));
            Assert.ThrowsExactly<Exception>(() => query.Add("", 5));

            Exception ex = Assert.ThrowsExactly<Exception>(() => query.Add("@ID", (object)5, (QueryOperator)99));
            Assert.AreEqual(string.Format(Strings.GetString("Command_UnhandledEnumeration"), "99"), ex.Message);
        }

        [TestMethod]
        public void SqlBuilder_FollowsTheChangesMadeAfterIt()
        {
            DataTable source = EmployeeTable(false);
            source.Rows.Add(4, "D");
            source.AcceptChanges();
            // The builder receives an empty clone, which keeps the primary key, and the live
            // source. It reads the source's row states when each Create method runs, since every
            // edit below happens after it is built.
            SqlBuilder builder = new SqlBuilder(source.Clone(), source);

            // Rows are A(1), B(2), D(4), then the new C(3). C is Added, B is Modified to B2, and D
            // is edited and then restored by RejectChanges. A is Deleted. That gives one insert,
            // one update for ID 2 and one delete for ID 1.
            source.Rows.Add(3, "C");
            source.Rows[1]["Name"] = "B2";
            source.Rows[2]["Name"] = "D2";
            source.Rows[2].RejectChanges();
            source.Rows[0].Delete();

            // Numbers are written bare and strings quoted. The insert lists its columns in
            // brackets, while update and delete put the key column in the WHERE clause.
            CollectionAssert.AreEqual(new[] { "Insert Into Emp([ID],[Name]) values(3,'C')" }, builder.CreateInsertSql());
            CollectionAssert.AreEqual(new[] { "Update Emp set Name='B2' where ID=2 " }, builder.CreateUpdateSql());
            CollectionAssert.AreEqual(new[] { "Delete Emp Where ID=1 " }, builder.CreateDeleteSql());
            // The string argument filters rows: no added row has ID 9, the modified row has ID 2,
            // and the deleted row, ID 1, does not match ID = 2.
            Assert.AreEqual(0, builder.CreateInsertSql("ID = 9").Length);
            Assert.AreEqual(1, builder.CreateUpdateSql("ID = 2").Length);
            Assert.AreEqual(0, builder.CreateDeleteSql("ID = 2").Length);

            // Rejecting the delete restores row A, so there is nothing left to delete.
            source.Rows[0].RejectChanges();
            Assert.AreEqual(0, builder.CreateDeleteSql().Length);

            source.Rows[2]["Name"] = "D3";
            source.Rows[2].Delete();
            // Deleting a modified row still gives a delete by its key, 4. source.RejectChanges
            // then undoes every pending change.
            CollectionAssert.AreEqual(new[] { "Delete Emp Where ID=4 " }, builder.CreateDeleteSql());
            source.RejectChanges();
            Assert.AreEqual(0, builder.CreateDeleteSql().Length);
        }

        [TestMethod]
        public void SqlBuilder_NeedsThePrimaryKeyForUpdateAndDelete()
        {
            DataTable source = EmployeeTable(false);
            // Unlike the previous test, the first argument has no primary key. Update and delete
            // both throw even though source has one, so the key is read from the first table.
            SqlBuilder builder = new SqlBuilder(new DataTable("Emp"), source);
            source.Rows[0]["Name"] = "A2";
            source.Rows[1].Delete();

            Assert.ThrowsExactly<Exception>(() => builder.CreateUpdateSql());
            Assert.ThrowsExactly<Exception>(() => builder.CreateDeleteSql());
        }

        [TestMethod]
        public void SqlCreator_WritesTheTableChangesWithoutIdentity()
        {
            DataTable table = EmployeeTable(true);
            table.Rows[1]["Name"] = "B2";
            table.Rows[0].Delete();
            DataRow added = table.NewRow();
            added["Name"] = "O'C";
            table.Rows.Add(added);

            // The identity column ID is left out of the insert, the table name is bracketed, and
            // the apostrophe in O'C is doubled.
            SqlCreatorForSingleTable creator = new SqlCreatorForSingleTable(table);

            // Deleted row A gives ID=1, and modified row B gives ID=2.
            CollectionAssert.AreEqual(new[] { "Insert Into [Emp]([Name]) values('O''C')" }, creator.GetInsertSql());
            CollectionAssert.AreEqual(new[] { "Update [Emp] set Name='B2' where ID=2 " }, creator.GetUpdateSql());
            CollectionAssert.AreEqual(new[] { "Delete [Emp] Where ID=1 " }, creator.GetDeleteSql());
        }

        [TestMethod]
        public void SqlCreator_RefusesANullTableOrMissingKeyWithItsResourceText()
        {
            // A null table fails in the constructor with Sql_NullTable. A table with no primary
            // key is accepted there and fails only when update or delete SQL is requested, each
            // with its own message.
            Exception ex = Assert.ThrowsExactly<Exception>(() => new SqlCreatorForSingleTable(null));
            Assert.AreEqual(Strings.GetString("Sql_NullTable"), ex.Message);

            SqlCreatorForSingleTable creator = new SqlCreatorForSingleTable(new DataTable("Emp"));
            ex = Assert.ThrowsExactly<Exception>(() => creator.GetUpdateSql());
            Assert.AreEqual(Strings.GetString("Sql_NoPrimaryKey_Update"), ex.Message);
            ex = Assert.ThrowsExactly<Exception>(() => creator.GetDeleteSql());
            Assert.AreEqual(Strings.GetString("Sql_NoPrimaryKey_Del"), ex.Message);
        }

        [TestMethod]
        public void ParseValueToString_WritesSqlLiterals()
        {
            DataTable table = new DataTable();
            table.Columns.Add("S", typeof(string));
            table.Columns.Add("N", typeof(int));
            table.Columns.Add("D", typeof(DateTime));
            DataRow row = table.Rows.Add("it's", 42, new DateTime(2020, 1, 2, 13, 4, 5));

            // Strings are quoted with embedded quotes doubled, and numbers are bare. DateTime is
            // quoted as year/month/day with a 24-hour time and no zero padding on month or day.
            Assert.AreEqual("'it''s'", DataColumnConfig.ParseValueToString(row, table.Columns["S"]));
            Assert.AreEqual("42", DataColumnConfig.ParseValueToString(row, table.Columns["N"]));
            Assert.AreEqual("'2020/1/2 13:04:05'", DataColumnConfig.ParseValueToString(row, table.Columns["D"]));

            // Null cells, stored as DBNull, become an unquoted NULL for both the string and the
            // number column.
            DataRow empty = table.Rows.Add(null, null, null);
            Assert.AreEqual("NULL", DataColumnConfig.ParseValueToString(empty, table.Columns["S"]));
            Assert.AreEqual("NULL", DataColumnConfig.ParseValueToString(empty, table.Columns["N"]));
        }
    }
}
