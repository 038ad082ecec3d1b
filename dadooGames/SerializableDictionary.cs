/*
 * Stores a dictionary through XmlSerializer: WriteXml emits one item element per entry inside the
 * wrapper element the caller writes, and ReadXml consumes that wrapper itself, reading items until
 * it meets the wrapper's end. Key and value go through per-type serializers shared by every
 * instance with the same type arguments.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace dadooGames
{
    /// <summary>
    /// A dictionary that XmlSerializer can save and load: each entry is written as
    /// &lt;item&gt;&lt;key&gt;...&lt;/key&gt;&lt;value&gt;...&lt;/value&gt;&lt;/item&gt;, key and value in
    /// their own XmlSerializer form.
    /// </summary>
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        private static readonly XmlSerializer KeySerializer = new XmlSerializer(typeof(TKey));
        private static readonly XmlSerializer ValueSerializer = new XmlSerializer(typeof(TValue));

        /// <summary>
        /// XmlSerializer creates the dictionary through this constructor when it loads one.
        /// </summary>
        public SerializableDictionary()
        {
        }

        public SerializableDictionary(IEqualityComparer<TKey> comparer)
            : base(comparer)
        {
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // Read before ReadStartElement moves past the wrapper; an empty wrapper has no end
            // element to read, so the method returns at once.
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
                return;

            reader.MoveToContent();
            while (reader.NodeType == XmlNodeType.Element)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                TKey key = (TKey)KeySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                TValue value = (TValue)ValueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                // The indexer lets a repeated key overwrite the earlier one, and entries already
                // in the dictionary stay unless their key is read again.
                this[key] = value;
                // Skips whitespace so the loop check sees the next item or the wrapper's end.
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                KeySerializer.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                ValueSerializer.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
