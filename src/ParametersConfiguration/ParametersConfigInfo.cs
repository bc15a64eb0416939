/*
 * XmlSerializer classes that describe a TestBlocks document. The root holds repeated TestBlock
 * elements, each with name and plugin attributes and a HiddenParameters child that lists
 * HiddenParameter elements by name attribute. The classes are nested in a static class only to
 * group them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Utils.ParametersConfiguration
{
    public static class ParametersConfigInfo
    {
        /// <summary>
        /// XmlRoot takes effect only when a class is the document root; when the class is nested,
        /// the element name comes from the XmlElement on the parent's property.
        /// </summary>
        [XmlRoot(ElementName = "HiddenParameter")]
        // ReSharper disable once InconsistentNaming
        public class HiddenParameter
        {
            [XmlAttribute(AttributeName = "name")]
            public string Name { get; set; }
        }

        [XmlRoot(ElementName = "HiddenParameters")]
        // ReSharper disable once InconsistentNaming
        public class HiddenParameters
        {
            /// <summary>
            /// XmlElement on a List maps each repeated HiddenParameter element straight into the
            /// list, with no wrapping element for the collection.
            /// </summary>
            [XmlElement(ElementName = "HiddenParameter")]
            public List<HiddenParameter> HiddenParameter { get; set; }
        }

        [XmlRoot(ElementName = "TestBlock")]
        // ReSharper disable once InconsistentNaming
        public class TestBlock
        {
            [XmlElement(ElementName = "HiddenParameters")]
            public HiddenParameters HiddenParameters { get; set; }

            [XmlAttribute(AttributeName = "name")]
            public string Name { get; set; }

            [XmlAttribute(AttributeName = "plugin")]
            public string Plugin { get; set; }
        }

        [XmlRoot(ElementName = "TestBlocks")]
        // ReSharper disable once InconsistentNaming
        public class TestBlocks
        {
            /// <summary>
            /// Likewise maps every TestBlock element directly under the root into this list, in
            /// document order.
            /// </summary>
            [XmlElement(ElementName = "TestBlock")]
            public List<TestBlock> TestBlock { get; set; }
        }
    }
}
