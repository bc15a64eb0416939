/*
 * XML element CPUID whose repeated Item children deserialize into a list of key/value mappings.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Utils.CPUIDUtils.DataStructures
{
    /// Mappings by cpuid.                
    [XmlRoot(ElementName = "CPUID")]
    public class CPUID
    {
        [XmlElement(ElementName = "Item")]
        public List<Item> Item { get; set; }
    }
}
