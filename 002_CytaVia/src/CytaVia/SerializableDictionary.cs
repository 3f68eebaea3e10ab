using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace CytaVia
{
    //摘要: 可序列化Dictionary
    [XmlRootAttribute("Dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        /// <summary>
        /// Each entry is written as a Key element followed by a Value element, and ReadXml expects
        /// exactly that pairing.
        /// </summary>
        const string mKey = "Key";
        const string mValue = "Value";

         /// <summary> 
        /// This method is reserved and should not be used. When implementing the IXmlSerializable interface, you should return null 
        /// (Nothing in Visual Basic) from this method, and instead, if specifying a custom schema is required, apply the 
        /// System.Xml.Serialization.XmlSchemaProviderAttribute to the class. 
        /// </summary> 
        /// <returns>An System.Xml.Schema.XmlSchema that describes the XML representation of the object 
        /// that is produced by the System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter)  
        /// method and consumed by the System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader) 
        /// method.</returns> 
        public System.Xml.Schema.XmlSchema GetSchema() 
        { 
            return null; 
        } 

        /// <summary> 
        /// Generates an object from its XML representation. 
        /// </summary> 
        /// <param name="reader">The System.Xml.XmlReader stream from which the object is deserialized.</param> 
        public void ReadXml(XmlReader reader) 
        { 
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey)); 
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue)); 
            // An empty dictionary element has no end tag, so returning here keeps the final
            // ReadEndElement from failing.
            if (reader.IsEmptyElement) 
            { 
                return; 
            } // end if 

            // Moves past the dictionary's start tag to its first child.
            reader.Read(); 
            while (reader.NodeType != XmlNodeType.EndElement) 
            { 
                reader.ReadStartElement(mKey); 
                TKey key = (TKey)keySerializer.Deserialize(reader); 
                reader.ReadEndElement(); 
                reader.ReadStartElement(mValue); 
                TValue value = (TValue)valueSerializer.Deserialize(reader); 
                reader.ReadEndElement(); 
                // Add throws if the XML repeats a key.
                this.Add(key, value); 
                // Skips whitespace, so the loop test sees the next Key element or the closing tag.
                reader.MoveToContent(); 
            } // end while 

            // Consumes the dictionary's end tag, leaving the reader after the whole element.
            reader.ReadEndElement(); 
        } 

        /// <summary> 
        /// Converts an object into its XML representation. 
        /// </summary> 
        /// <param name="writer">The System.Xml.XmlWriter stream to which the object is serialized.</param> 
        public void WriteXml(XmlWriter writer) 
        { 
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey)); 
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue)); 
            // No wrapper element is written here: the caller writes the root. Pairs come out in
            // the dictionary's enumeration order.
            foreach (TKey key in this.Keys) 
            { 
                writer.WriteStartElement(mKey); 
                keySerializer.Serialize(writer, key); 
                writer.WriteEndElement(); 
                writer.WriteStartElement(mValue); 
                valueSerializer.Serialize(writer, this[key]); 
                writer.WriteEndElement(); 
            } // end forech 
        } 
    }
}
