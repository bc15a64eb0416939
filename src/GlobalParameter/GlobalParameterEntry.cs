/*
 * Maps one named parameter to an XML element named GlobalParameter that carries Name and Value as
 * attributes; the parameterless constructor lets XmlSerializer build instances while reading.
 */
using System.Xml.Serialization;

namespace Utils.GlobalParameter
{
    [XmlRoot(ElementName = "GlobalParameter")]
    public class GlobalParameterEntry
    {
        public GlobalParameterEntry() 
        {
            Name = null;
            Value = null;
        }
        public GlobalParameterEntry(string name, string value) 
        {
            Name = name;
            Value = value;
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}
