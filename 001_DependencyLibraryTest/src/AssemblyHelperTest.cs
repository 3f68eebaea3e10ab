/*
 * Unit tests for AssemblyHelper: loading an assembly by absolute path, expecting
 * FileNotFoundException for a bare file name, and counting interfaces on the nested Test class.
 * Test implements ITest and has one Unity [Dependency] property of type ITest2, so both interface
 * tests expect a count of one.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Unity;
using DependencyParse.Library;

namespace Dependency.Library.Test
{
    /// <summary>
    ///This is a test class for AssemblyHelperTest and is intended
    ///to contain all AssemblyHelperTest Unit Tests
    ///</summary>
    [TestClass]
    public class AssemblyHelperTest
    {
        /// <summary>
        ///A test for Load with file name
        ///</summary>
        [TestMethod]
        public void LoadAssembly_Test()
        {
            // No assertion follows, so the test passes whenever Load does not throw, which needs
            // this file to exist at this fixed path.
            string fileName = @"c:\Projects\TestAssemblies\Reservation.Business.dll";
            AssemblyHelper target = AssemblyHelper.Load(fileName);
        }

        /// <summary>
        ///A test for Load with file name
        ///</summary>
        [TestMethod]
        [ExpectedException(typeof(System.IO.FileNotFoundException))]
        public void LoadAssembly_Test1()
        {
            // A bare name is resolved against the working directory; the ExpectedException
            // attribute makes the test pass only if Load throws FileNotFoundException.
            string fileName = @"Reservation.Business.dll";
            AssemblyHelper target = AssemblyHelper.Load(fileName);
        }

        /// <summary>
        ///A test for LoadImplementInterfaces
        ///</summary>
        [TestMethod()]
        public void LoadTypeInterfaces_Test()
        {
            // Test implements only ITest, hence the expected count of one; adding an interface to
            // Test changes it.
            List<InterfaceEntity> results = AssemblyHelper.LoadImplementInterfaces(typeof(Test));
            Assert.AreEqual(1, results.Count);
        }

        /// <summary>
        ///A test for LoadDependencyInterfaces
        ///</summary>
        [TestMethod()]
        public void LoadDependencyInterfaces_Test()
        {
            // Only Test2 carries [Dependency], and Name does not, so one interface is expected.
            List<InterfaceEntity> results = AssemblyHelper.LoadReferencedDependencyInterfaces(typeof(Test));
            Assert.AreEqual(1, results.Count);
        }

        [TestMethod()]
        public void LoadFilesFromDiectories_Test()
        {
            // GetFiles throws DirectoryNotFoundException if the folder is missing; the loop body
            // is empty, so only enumeration is exercised.
            string[] files = System.IO.Directory.GetFiles(@"c:\Projects\TestAssemblies\","*.dll");
            foreach (var file in files)
            {
            }
        }

        private interface ITest
        {
            string Name { get; set; }
        }

        private interface ITest2
        {
            string Name { get; set; }
        }

        private class Test : ITest
        {
            #region ITest Members

            private string _name;

            public string Name
            {
                get { return _name; }
                set { _name = value; }
            }

            private ITest2 _test2;

            [Dependency]
            public ITest2 Test2
            {
                get { return _test2; }
                set { _test2 = value; }
            }

            #endregion
        }
    }
}
