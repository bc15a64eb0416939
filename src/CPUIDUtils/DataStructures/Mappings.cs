/*
 * XML root that holds the CPUID, PCHID and PCHStepping elements, each deserialized into its own
 * list of key/value Item mappings.
 */
using System.Xml.Serialization;

namespace Utils.CPUIDUtils.DataStructures
{
    [XmlRoot(ElementName = "Mappings")]
    public class Mappings
    {
        [XmlElement(ElementName = "CPUID")]
        public CPUID CPUID { get; set; }

        [XmlElement(ElementName = "PCHID")]
        public PCHID PCHID { get; set; }

        [XmlElement(ElementName = "PCHStepping")]
        public PCHStepping PCHStepping { get; set; }
    }
}
