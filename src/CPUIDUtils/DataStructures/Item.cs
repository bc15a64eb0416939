/*
 * One mapping entry, read from the key and value attributes of an Item element; missing attributes
 * leave null.
 */
using System;
using System.Xml.Serialization;

namespace Utils.CPUIDUtils.DataStructures
{
    [XmlRoot(ElementName = "Item")]
    public class Item
    {
        [XmlAttribute(AttributeName = "key")]
        public String Key { get; set; }

        [XmlAttribute(AttributeName = "value")]
        public String Value { get; set; }
    }
}
