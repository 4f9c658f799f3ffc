/*
 * Lets a generic Dictionary be written and read by XmlSerializer through IXmlSerializable.
 * WriteXml emits one item element per entry, with the key and the value each serialized inside key
 * and value elements by an XmlSerializer for its own type. ReadXml walks the same shape back and
 * adds each pair. The outer serializer writes the enclosing element, so WriteXml writes only the
 * items, while ReadXml consumes the wrapper's start and end itself.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SOLVEBEX.ComponentClasses
{
    /// <summary>
    /// A Dictionary that XmlSerializer can write and read, as an "item" element per entry holding
    /// its "key" and "value".
    /// </summary>
    public class CSerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            XmlSerializer key_serializer = new XmlSerializer(typeof(TKey));
            XmlSerializer value_serializer = new XmlSerializer(typeof(TValue));

            // This is read before moving on because an empty wrapper such as <dict/> has no end
            // element, so returning early keeps the final ReadEndElement from failing.
            bool was_empty = reader.IsEmptyElement;
            reader.Read();
            if (was_empty)
            {
                return;
            }

            // MoveToContent skips white space and comments, so the loop stops on the wrapper's end
            // element after the last item.
            while (reader.MoveToContent() != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                TKey key = (TKey)key_serializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                TValue value = (TValue)value_serializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                // Dictionary.Add throws on a key that is already present, so XML holding a
                // duplicate key fails to load.
                Add(key, value);
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer key_serializer = new XmlSerializer(typeof(TKey));
            XmlSerializer value_serializer = new XmlSerializer(typeof(TValue));

            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                key_serializer.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                value_serializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
