/*
 * Describes an XML layout for platform data: an SKU element holds PlatformType elements, and each
 * of those holds Network elements. Every level carries a Title and a PackageFolder attribute
 * beside its identifying attribute. MePowerRules and FWSTSRules each hold a single Path attribute,
 * and SystemTool holds a Name, a Path and a Command; these three are not nested in the other
 * classes here. XmlSerializer fills the properties from the attribute names given, which need not
 * match the property names.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Utils.PlatfromDefinitions
{
    public class NetworkInterfaceDefinition
    {
        [XmlAttribute(AttributeName = "Type")]
        public string Type { get; set; }

        [XmlAttribute(AttributeName = "Title")]
        public string Title { get; set; }

        [XmlAttribute(AttributeName = "PackageFolder")]
        public string PackageFolder { get; set; }
    }

    public class PlatformTypeDefinition
    {
        /// <summary>
        /// Repeated Network children sit directly under the element, with no wrapper element around
        /// the list.
        /// </summary>
        [XmlElement(ElementName = "Network")]
        public List<NetworkInterfaceDefinition> Networks { get; set; }

        [XmlAttribute(AttributeName = "Type")]
        public string Type { get; set; }

        /// <summary>
        /// Read from the attribute APSType, not from an attribute named after the property.
        /// </summary>
        [XmlAttribute(AttributeName = "APSType")]
        public string APSPlatformType { get; set; }

        [XmlAttribute(AttributeName = "Title")]
        public string Title { get; set; }


        [XmlAttribute(AttributeName = "PackageFolder")]
        public string PackageFolder { get; set; }
    }

    public class SKU
    {
        /// <summary>
        /// Repeated PlatformType children sit directly under the SKU element, with no wrapper
        /// element.
        /// </summary>
        [XmlElement(ElementName = "PlatformType")]
        public List<PlatformTypeDefinition> PlatformTypes { get; set; }

        [XmlAttribute(AttributeName = "ID")]
        public string ID { get; set; }

        [XmlAttribute(AttributeName = "Title")]
        public string Title { get; set; }

        [XmlAttribute(AttributeName = "PackageFolder")]
        public string PackageFolder { get; set; }
    }


    public class MePowerRules
    {

        [XmlAttribute(AttributeName = "Path")]
        public string Path { get; set; }
    }

    public class FWSTSRules
    {

        [XmlAttribute(AttributeName = "Path")]
        public string Path { get; set; }
    }

    public class SystemTool
    {
        [XmlAttribute(AttributeName = "Name")]
        public string Name { get; set; }

        [XmlAttribute(AttributeName = "Path")]
        public string Path { get; set; }

        [XmlAttribute(AttributeName = "Command")]
        public string Command { get; set; }
    }

    
}
