/*
 * Unit tests for helpers that need no server: a comparer over several keys, a list that joins
 * sequences, string and type-name helpers, argument checks, and TypeInstance, which builds CodeDom
 * statements. The CodeDom tests render each statement to C# text through CSharpCodeProvider, so
 * each expected value is an ordinary line of C#.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.IO;
using CytaVia.Algorithms;
using Microsoft.CSharp;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRINELOR.ADA.CommandBuilder;

namespace CytaVia.Test
{
    [TestClass]
    public class HelpersTest
    {
        [TestMethod]
        public void CompareCode_OrdersOnEachKeyInTurn()
        {
            // Keys are compared in the order they were added: Key first, and Value only when the
            // Keys tie. Add returns the comparer, so the calls chain. Trace: (b,1),(a,2),(a,1)
            // sorts to a1, a2, b1.
            CompareCode<KeyValuePair<string, int>> compare = new CompareCode<KeyValuePair<string, int>>();
            compare.Add(p => p.Key).Add(p => p.Value);
            List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>
            {
                new KeyValuePair<string, int>("b", 1),
                new KeyValuePair<string, int>("a", 2),
                new KeyValuePair<string, int>("a", 1),
            };

            list.Sort(compare.Compare);

            CollectionAssert.AreEqual(new[] { "a1", "a2", "b1" }, list.ConvertAll(p => p.Key + p.Value));
            // An item equal to itself on every key compares as 0.
            Assert.AreEqual(0, compare.Compare(list[0], list[0]));
        }

        [TestMethod]
        public void ConcatenationList_AddsAndConcatIsNullSafe()
        {
            // Add returns the list, so the calls chain, and adding null leaves the contents as
            // they were, giving 1, 2, 3.
            ConcatenationList<int> list = new ConcatenationList<int>(new[] { 1 }).Add(new[] { 2, 3 }).Add(null);
            CollectionAssert.AreEqual(new[] { 1, 2, 3 }, new List<int>(list.List));

            IEnumerable<int> none = null;
            // System.Linq is not imported, so Concat resolves to an extension from the imported
            // libraries. The test expects a null source to act as an empty sequence instead of
            // throwing.
            CollectionAssert.AreEqual(new[] { 4 }, none.Concat(new[] { 4 }));
            CollectionAssert.AreEqual(new[] { 1, 5 }, new[] { 1 }.Concat(new[] { 5 }));
        }

        [TestMethod]
        public void CommonHelper_ChangesCaseAndNamesCSharpTypes()
        {
            Assert.AreEqual("name", CommonHelper.LowerFirstLetter("Name"));
            Assert.AreEqual("Name", CommonHelper.UpperFirstLetter("name"));
            // ConvertToCSharpTypeString maps CLR names to C# keywords where a keyword exists
            // (Int16 to short, Int64 to long, Boolean to bool) and leaves Guid, which has no
            // keyword, unchanged.
            Assert.AreEqual("short", CommonHelper.ConvertToCSharpTypeString("Int16"));
            Assert.AreEqual("long", CommonHelper.ConvertToCSharpTypeString("Int64"));
            Assert.AreEqual("bool", CommonHelper.ConvertToCSharpTypeString("Boolean"));
            Assert.AreEqual("Guid", CommonHelper.ConvertToCSharpTypeString("Guid"));
        }

        [TestMethod]
        public void ThrowException_ChecksStringsAndNulls()
        {
            ThrowException.CheckString("x");
            ThrowException.CheckNull(new object());
            // Empty and null strings both throw a plain Exception, while CheckNull throws
            // NullReferenceException. ThrowsExactly fails on derived types, so these exact types
            // matter.
            Assert.ThrowsExactly<Exception>(() => ThrowException.CheckString(""));
            Assert.ThrowsExactly<Exception>(() => ThrowException.CheckString(null));
            Assert.ThrowsExactly<NullReferenceException>(() => ThrowException.CheckNull(null));
        }

        /// <summary>
        /// Renders one CodeDom statement as C# with default generator options and trims the
        /// trailing line break, so the result can be compared with a one-line string.
        /// </summary>
        private static string CSharp(CodeStatement statement)
        {
            StringWriter writer = new StringWriter();
            new CSharpCodeProvider().GenerateCodeFromStatement(statement, writer, null);
            return writer.ToString().Trim();
        }

        [TestMethod]
        public void TypeInstance_BuildsStatementsThatBecomeCSharp()
        {
            // list is only a named variable reference. Property, IndexValue, Method and the
            // operator methods each wrap an expression built on it, which is read back through
            // Expression.
            TypeInstance list = new TypeInstance("list");

            Assert.AreEqual("Order order = new Order();", CSharp(TypeInstance.BuildCreateInstanceStatement("order", "Order")));
            Assert.AreEqual("System.Text.StringBuilder sb = new System.Text.StringBuilder();", CSharp(TypeInstance.BuildCreateInstanceStatement("sb", typeof(System.Text.StringBuilder))));
            Assert.AreEqual("int[] ids = new int[3];", CSharp(TypeInstance.BuildCreateInstanceArrayStatement("ids", typeof(int), new CodePrimitiveExpression(3))));
            Assert.AreEqual("int i = 0;", CSharp(TypeInstance.BuildInitializeDelaration("i", typeof(int), new CodePrimitiveExpression(0))));
            Assert.AreEqual("Order copy = list[\"k\"];", CSharp(TypeInstance.BuildGetInstanceStatement("copy", "Order", list.IndexValue("k").Expression)));
            Assert.AreEqual("List<int> items;", CSharp(TypeInstance.BuildGenericVariableDeclaration("items", "List", "int")));
            // Operators nest: IndexValue(0).Add(1) renders as (list[0] + 1), because the C#
            // generator puts parentheses around each binary expression.
            Assert.AreEqual("list.Count = (list[0] + 1);", CSharp(TypeInstance.BuildPropertyAssignmentStatement(
                list.Property("Count").Expression, list.IndexValue(0).Add(new CodePrimitiveExpression(1)).Expression)));
            // Method builds a call with the given argument expressions, and each comparison and
            // subtraction on i renders in parentheses.
            Assert.AreEqual("list.Add((i < 10), (i > 1), (i - 1));", CSharp(new CodeExpressionStatement(list.Method("Add", new[]
            {
                new TypeInstance("i").LessThan(new CodePrimitiveExpression(10)).Expression,
                new TypeInstance("i").GreaterThan(new CodePrimitiveExpression(1)).Expression,
                new TypeInstance("i").Substract(new CodePrimitiveExpression(1)).Expression,
            }).Expression)));
        }
    }
}
