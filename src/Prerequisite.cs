/*
 * Maps a prerequisite list in XML: each Prerequisite groups where to download an item and what to
 * save it as, where to extract it, and which command and arguments install it. Element and
 * attribute names are fixed by the serialization attributes, so renaming a property leaves the XML
 * unchanged, while changing an ElementName changes it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Utils
{
    /// <summary>
    /// The address is carried in a Value attribute, so the XML holds a url element with a Value
    /// attribute rather than element text.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "url")]
    public class Url
    {

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Value")]
        public string Value { get; set; }
    }

    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Prerequisite")]
    public class Prerequisite
    {

        /// <summary>
        /// Any of the three child elements may be absent, in which case its property stays null
        /// after deserialization.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "DownloadInformation")]
        public DownloadInformation DownloadInfo { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ExtractInformation")]
        public ExtractInformation ExtractInfo { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "InstallInformation")]
        public InstallInformation InstallInfo { get; set; }
    }

    [System.Xml.Serialization.XmlRootAttribute(ElementName = "DownloadInformation")]
    public class DownloadInformation
    {

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Name")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "NewName")]
        public string NewName { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "url")]
        public Url Url { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "Description")]
        public string Description { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "DownloadPath")]
        public string DownloadPath { get; set; }
    }

    [System.Xml.Serialization.XmlRootAttribute(ElementName = "ExtractInformation")]
    public class ExtractInformation
    {

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "ExtractPath")]
        public string ExtractPath { get; set; }
    }

    [System.Xml.Serialization.XmlRootAttribute(ElementName = "InstallInformation")]
    public class InstallInformation
    {

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "InstallCommand")]
        public string InstallCommand { get; set; }

        /// <summary>
        /// The two argument strings are separate elements named for 64 and 32 bits; this class
        /// stores both and chooses neither.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(ElementName = "InstallArguments64")]
        public string InstallArguments64 { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "InstallArguments32")]
        public string InstallArguments32 { get; set; }

        [System.Xml.Serialization.XmlElementAttribute(ElementName = "InstallName")]
        public string InstallName { get; set; }
    }

    /// <summary>
    /// A list-derived root whose content is the Prerequisite items.
    /// </summary>
    [System.Xml.Serialization.XmlRoot(ElementName = "PrerequisiteList")]
    public class PrerequisiteList : List<Prerequisite>
    {
        [System.Xml.Serialization.XmlElement(ElementName = "DownloadInformation")]
        public DownloadInformation DownloadInformation { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "xsd", Namespace = "http://www.w3.org/2000/xmlns/")]
        public string Xsd { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "xsi", Namespace = "http://www.w3.org/2000/xmlns/")]
        public string Xsi { get; set; }

    }
}
