/*
 * Keeps many objects in one XML file under an "objects" root. Each object is XML-serialized inside
 * an "object" element whose "name" attribute holds its id. The constructor creates the file when
 * it is missing and caches the ids found in it. Write rebuilds the whole file in a temporary file,
 * with the new object first and every other entry copied raw, then swaps that file in and replaces
 * the id cache. Read scans for the matching name and deserializes that entry with a type the
 * caller gives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Xml;

namespace CytaVia.Data
{
    /// <summary>
    /// The ObjectsManager allows to save(by Xml serialization)/read(by Xml deserialization) any object in a single Xml file.
    /// </summary>
    public class ObjectsManager
    {
        private const string RootName = "objects";
        private const string ElementName = "object";
        private const string NameProperty = "name";
        private readonly string mFileName;
        /// <summary>
        /// Holds the ids in file order. Write swaps in a new list, and ObjectIDs hands out this
        /// same list instance.
        /// </summary>
        private List<string> mObjectIDcache = new List<string>(24);

        public ObjectsManager(string fileName)
        {
            mFileName = fileName;
            // File creation must come first, because InitializeObjectIDList opens the file with
            // FileMode.Open and would throw if the file did not exist.
            InitiateFileFormat(fileName);
            InitializeObjectIDList();
        }

        void InitializeObjectIDList()
        {
            using (FileStream fs = new FileStream(mFileName, FileMode.Open))
            {
                using (XmlTextReader xmlR = new XmlTextReader(new StreamReader(fs)))
                {
                    xmlR.XmlResolver = null;

                    // read to the first named element and be able to go further;
                    if (xmlR.ReadToFollowing(ElementName))
                    {
                        do
                        {

                            // The scan stops at the first empty "object" element. This is how the
                            // placeholder written by InitiateFileFormat leaves a new file with no
                            // cached ids.
                            if (xmlR.IsEmptyElement)
                                break;

                            xmlR.MoveToAttribute(NameProperty);

                            // MoveToAttribute followed by ReadAttributeValue puts the reader on
                            // the attribute's text, so Value is the id. The id is cached only when
                            // that text could be read.
                            if (xmlR.ReadAttributeValue())
                                mObjectIDcache.Add(xmlR.Value);

                        } while (xmlR.ReadToNextSibling(ElementName));
                    }
                }
            }
        }

        void InitiateFileFormat(string fileName)
        {
            if (File.Exists(fileName))
                return;

            using (FileStream fs = new FileStream(fileName, FileMode.CreateNew))
            {
                XmlDocument xmlDoc = new XmlDocument();

                XmlElement xmlNodeRoot;
                xmlNodeRoot = xmlDoc.CreateElement(RootName);
                // A fresh file holds just the root and one empty "object" placeholder, which gives
                // the reading loops an element to find. The first Write drops the placeholder,
                // because WriteOtherPart stops at empty elements.
                xmlDoc.InsertAfter(xmlNodeRoot, null);

                XmlElement e = xmlDoc.CreateElement(ElementName);
                xmlNodeRoot.AppendChild(e);

                using (XmlTextWriter xmlW = new XmlTextWriter(new StreamWriter(fs)))
                {
                    xmlW.Indentation = 4;
                    xmlW.Formatting = System.Xml.Formatting.Indented;
                    xmlDoc.WriteTo(xmlW);
                    xmlW.Close();                    
                }
            }
        }

        #region Write

        public void Write(string ObjectID, object obj)
        {
            // Collects the ids as they are written. It replaces the cache only after the new file
            // is in place, so a failed write leaves the old cache untouched.
            List<string> objIdTmpCache = new List<string>(24);

            // use a temporary file to store contents temporarily before it writes back to the db file;
            string tmpFileName = string.Format(@"{0}\Objects_manager_{1}.tmp", 
                Environment.GetFolderPath( Environment.SpecialFolder.InternetCache),
                Guid.NewGuid().ToString());

            try
            {
                using (FileStream fsW = new FileStream(tmpFileName, FileMode.Create))
                using (FileStream fsR = new FileStream(mFileName, FileMode.Open))
                using (XmlTextReader xmlR = new XmlTextReader(new StreamReader(fsR)))
                using (XmlTextWriter xmlW = new XmlTextWriter(new StreamWriter(fsW)))
                {
                    xmlR.XmlResolver = null;

                    xmlW.Formatting = System.Xml.Formatting.Indented;
                    xmlW.Indentation = 4;

                    xmlW.WriteStartElement(RootName);
                    // The incoming object is always written first, so the newest object heads the
                    // file and its id heads ObjectIDs.
                    WriteObject(xmlW, obj, ObjectID); // write the incoming object;

                    objIdTmpCache.Add(ObjectID);
                    WriteOtherPart(ObjectID, xmlR, xmlW, objIdTmpCache); // write other part;
                    
                    xmlW.WriteEndElement();
                    xmlW.Flush();
                }
            }
            catch
            {
                // a failed write leaves no temporary file behind;
                File.Delete(tmpFileName);
                throw;
            }

            // after the temporary file is created sucessfully,
            // delete the original one and move the tmp one to that primary db file's place;
            File.Delete(mFileName);
            // The old file is deleted before the move because File.Move fails when the destination
            // already exists.
            File.Move(tmpFileName, mFileName);

            mObjectIDcache = objIdTmpCache;
        }

        void WriteObject(XmlTextWriter xmlW, object obj, string ObjectID)
        {
            xmlW.WriteStartElement(ElementName);

            xmlW.WriteAttributeString(NameProperty, ObjectID);

            // The serializer is built from the object's runtime type, so Read must be given that
            // same type to get the object back.
            XmlSerializer xmlS = new XmlSerializer(obj.GetType());
            xmlS.Serialize(xmlW, obj);

            xmlW.WriteEndElement();
        }

        static void WriteOtherPart(string ObjectID, XmlTextReader xmlR, XmlTextWriter xmlW, List<string> tmpCache)
        {
            // read to the first named element and be able to go further;
            if (xmlR.ReadToFollowing(ElementName))
            {
                do
                {

                    if (xmlR.IsEmptyElement)
                        break;

                    xmlR.MoveToAttribute(NameProperty);

                    if (xmlR.ReadAttributeValue())
                        if (xmlR.Value != ObjectID)
                        {
                            // Only entries with a different id are copied, so an existing entry
                            // with the incoming id is dropped and the new object takes its place.
                            tmpCache.Add(xmlR.Value);
                            xmlR.MoveToElement();
                            // ReadOuterXml returns the element verbatim and moves the reader past
                            // it, often onto the next "object" element already.
                            xmlW.WriteRaw(xmlR.ReadOuterXml());
                        }

                    // This is why the current node is checked before ReadToNextSibling: calling it
                    // while already on the next element would skip that entry.
                    if ((xmlR.NodeType == XmlNodeType.Element && xmlR.Name == ElementName)
                        || xmlR.ReadToNextSibling(ElementName))
                    {
                        continue;
                    }
                    else
                        break;

                } while (true);
            }   
        } 
        
        #endregion

        public object Read(string ObjectID, Type type)
        {
            using (FileStream fs = new FileStream(mFileName, FileMode.Open))
            {
                using (XmlTextReader xmlR = new XmlTextReader(fs))
                {
                    xmlR.XmlResolver = null;

                    // read to the first named element and be able to go further;
                    if (xmlR.ReadToFollowing(ElementName))
                    {
                        do
                        {

                            if (xmlR.IsEmptyElement)
                                break;

                            xmlR.MoveToAttribute(NameProperty);

                            if (xmlR.ReadAttributeValue())
                                if (xmlR.Value == ObjectID)
                                {
                                    xmlR.MoveToElement();
                                    // Consuming the wrapper's start tag leaves the reader on the
                                    // serialized object's own root element, which is what
                                    // Deserialize expects.
                                    xmlR.ReadStartElement(ElementName);
                                    XmlSerializer xmlS = new XmlSerializer(type);
                                    return xmlS.Deserialize(xmlR);
                                }

                        } while (xmlR.ReadToNextSibling(ElementName));
                    }
                }
            }
            // Reached when no entry has that id, which includes a file holding only the
            // placeholder.
            return null;
        }

        public List<string> ObjectIDs
        {
            get
            {
                return this.mObjectIDcache;
            }
        }

        public string FileName
        {
            get
            {
                return this.mFileName;
            }
        }
    }
}
