/*
 * Represents one named parameter with its value, description and type as an AutomationParameter
 * XML element.
 */
using System;
using System.Xml.Serialization;

namespace Utils
{
    [XmlRoot("AutomationParameter")]
    public class AutomationParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public string Description { get; set; }

        public AutoParameterTypes Type { get; set; }
    }
}
