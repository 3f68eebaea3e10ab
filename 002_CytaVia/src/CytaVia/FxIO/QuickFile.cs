/*
 * Static helpers that append text to files, write timestamped log entries, write a DataTable to
 * indented XML, and dump the modified rows of a DataTable as column=value lines. No state is
 * shared between calls. Each method opens its own writer, writes, and closes it before returning.
 * The log and update-script file name is the app domain's friendly name plus ".txt".
 * File.AppendText resolves that relative name against the current directory. A null argument
 * throws a plain Exception.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;

using CytaVia.FxData;

namespace CytaVia.FxIO
{
    /// <summary>
    /// 快捷文件操作
    /// </summary>
    public static class QuickFile
    {
        /// <summary>
        /// 附加信息到文件
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <param name="txt">信息</param>
        public static bool AppendToFile(string filename, string txt)
        {
            // Only null is rejected here; any other bad path surfaces as the exception
            // File.AppendText throws.
            if (filename == null)
                throw new Exception("系统错误：文件名不能为空");

            if (txt == null)
                throw new Exception("系统错误：写入信息不能为空");

            // File.AppendText creates the file when it is missing and appends to it otherwise.
            // Close flushes the line, and the using block then disposes the already closed writer.
            using (StreamWriter sw = File.AppendText(filename))
            {
                sw.WriteLine(txt);
                sw.Close();
                return true;
            }
        }

        /// <summary>
        /// 附加信息到文件
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <param name="txt">信息</param>
        public static bool AppendToFile(string filename, string[] txt)
        {
            if (filename == null)
                throw new Exception("系统错误：文件名不能为空");

            if (txt == null)
                throw new Exception("系统错误：写入信息不能为空");

            using (StreamWriter sw = File.AppendText(filename))
            {
                // Each array element gets its own line, and a null element writes just a line
                // break. An empty array leaves the file created but unchanged.
                foreach (string s in txt)
                    sw.WriteLine(s);

                sw.Close();
                return true;
            }
        }

        /// <summary>
        /// 日志到文件
        /// </summary>
        public static bool LogToFile(string txt)
        {
            if (txt == null)
                throw new Exception("系统错误：写入信息不能为空");

            // The file name comes from the app domain's friendly name, so "CancelOrder.exe" logs
            // to "CancelOrder.exe.txt".
            using (StreamWriter sw = File.AppendText(GetCurrentExeName() + ".txt"))
            {
                // An entry is three lines: a timestamp, the text, and a blank separator. There is
                // no Close here, so the using block's dispose is what flushes them.
                sw.WriteLine(DateTime.Now.ToString());
                sw.WriteLine(txt);
                sw.WriteLine("");
                return true;
            }
        }

        /// <summary>
        /// 日志批量到文件
        /// </summary>
        public static bool LogToFile(string[] txt)
        {
            if (txt == null)
                throw new Exception("系统错误：写入信息不能为空");

            // This is the same name GetCurrentExeName returns, so both LogToFile overloads write
            // to one file.
            using (StreamWriter sw = File.AppendText(AppDomain.CurrentDomain.FriendlyName + ".txt"))
            {
                foreach (string s in txt)
                {
                    // Every element gets its own timestamp and blank line, so an array of 3
                    // strings adds 9 lines.
                    sw.WriteLine(DateTime.Now.ToString());
                    sw.WriteLine(s);
                    sw.WriteLine("");
                }
                sw.Close();
                return true;
            }
        }

        /// <summary>
        /// 获取当前运行的程序名像CancelOrder.exe
        /// </summary>
        public static string GetCurrentExeName()
        {
            return AppDomain.CurrentDomain.FriendlyName;
        } 

        /// <summary>
        /// 数据序列化成XML文件
        /// </summary>
        public static bool DataToXmlFile(string fileName,DataTable data)
        {
            // FileMode.Create truncates an existing file, and FileShare.None keeps other opens out
            // while the XML is written.
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);

                XmlTextWriter writer = new XmlTextWriter(sw);
                writer.Indentation = 4;
                writer.Formatting = Formatting.Indented;

                // The table name is used for both the root element and every row element.
                // TableName "Emp" with two rows gives an Emp element holding two Emp children.
                string table = data.TableName;
                writer.WriteStartElement(table);

                foreach (DataRow row in data.Rows)
                {
                    writer.WriteStartElement(table);
                    
                    foreach(DataColumn column in data.Columns)
                    {
                        writer.WriteStartElement(column.ColumnName);
                        // Each cell becomes an element named after its column, with the CLR type
                        // name in a "type" attribute. The value is written with ToString, so
                        // DBNull gives empty text.
                        writer.WriteAttributeString("type", column.DataType.ToString());
                        writer.WriteString(row[column].ToString());
                        writer.WriteEndElement();
                    }
                    
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.Close();

                sw.Close();
                return true;
            }
        }

        public static bool DataTableToUpdateScript(DataTable sourceData)
        {
            // A null table returns false without opening the file.
            if (sourceData == null)
                return false;

            using (StreamWriter sw = File.AppendText(GetCurrentExeName() + ".txt"))
            {
                sw.WriteLine("new update script");
                // GetChanges returns only Modified rows, or null when there are none. In that case
                // only the header and footer lines are written.
                DataTable newData = sourceData.GetChanges(DataRowState.Modified);
                int cnt = 0;
                if (newData!=null)
                    foreach (DataRow row in newData.Rows)
                    {
                        // The counter numbers rows within the changed set, not their position in
                        // sourceData.
                        sw.WriteLine("row {0}", cnt++);
                        foreach (DataColumn column in newData.Columns)
                        {
                            sw.WriteLine(column.ColumnName + "=" + DataColumnConfig.ParseValueToString(row, column));
                        }
                    }
                sw.WriteLine("new update script end");
            }
            // Returns true for any non-null table, even one with no changes.
            return true;
        }
    }
}
