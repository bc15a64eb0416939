/*
 * XML element PCHStepping holding a list of key/value Item mappings, shaped like CPUID and PCHID.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Utils.CPUIDUtils.DataStructures
{
    [XmlRoot(ElementName = "PCHStepping")]
    public class PCHStepping
    {
        [XmlElement(ElementName = "Item")]
        public List<Item> Item { get; set; }
    }
}
