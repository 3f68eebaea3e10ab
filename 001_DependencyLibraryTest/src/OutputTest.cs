using System.Diagnostics;
using System.Xml;
using System.Text;
using System.IO;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Dependency.Library.Test
{
    /// <summary>
    ///This is a test class for OutputTest and is intended
    ///to contain all OutputTest Unit Tests
    ///</summary>
	[TestClass()]
	public class OutputTest
	{


		private TestContext testContextInstance;

		/// <summary>
		///Gets or sets the test context which provides
		///information about and functionality for the current test run.
		///</summary>
		public TestContext TestContext
		{
			get
			{
				return testContextInstance;
			}
			set
			{
				testContextInstance = value;
			}
		}


        /// <summary>
        ///A test for UnitConfiguration
        ///</summary>
        [TestMethod()]
        public void UnitConfiguration_Test()
        {
            XmlDocument xml = new XmlDocument();
            var xmlNode = xml.CreateElement("unity");
            xml.AppendChild(xmlNode);

            XmlElement containers = xml.CreateElement("containers");
            var nameAttr = xml.CreateAttribute("name");
            nameAttr.Value = "ContainerOne";
            containers.Attributes.Append(nameAttr);
            xmlNode.AppendChild(containers);

            var ms = new MemoryStream();
            // Encoding.Default follows the machine's code page, so the written bytes differ
            // between systems.
            var output = new XmlTextWriter(ms, Encoding.Default);
            xml.Save(output);
            // Flush before rewinding; without it buffered output may not yet be in the stream.
            output.Flush();

            ms.Flush();
            // Rewind so the reader starts at the beginning; otherwise ReadToEnd returns nothing.
            ms.Position = 0;

            var reader = new StreamReader(ms);
            string sourceCode = reader.ReadToEnd();
            Debug.Write(sourceCode);

            // Closing the writer also closes the underlying stream, so the later Close calls act
            // on an already closed stream.
            output.Close();
            reader.Close();
            ms.Close();
        }
        
    }
}
