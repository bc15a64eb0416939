/*
 * XML element PCHID holding a list of key/value Item mappings, shaped like CPUID.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Utils.CPUIDUtils.DataStructures
{
    [XmlRoot(ElementName = "PCHID")]
    public class PCHID
    {
        [XmlElement(ElementName = "Item")]
        public List<Item> Item { get; set; }
    }
}
