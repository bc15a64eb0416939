/*
 * Finds a step's XML file by step name and returns the text of its /Step/Description element, or
 * an empty string when the file does not exist.
 */
using System;
using System.IO;
using System.Xml;

namespace Utils
{
    public static class StepDescriptoin
    {
        public static string GetStepDescription(string stepName)
        {
            XmlDocument doc;
            string description = "";
            // The path is relative, so it is resolved against the current working directory; a
            // step "Foo" maps to ..\..\Resources\StepsData\Foo\Foo.xml.
            string xmlFilePath = "..\\..\\Resources\\StepsData\\" + stepName;
            xmlFilePath = xmlFilePath + "\\" + stepName + ".xml";
            // With the document's resolver set to null, nothing external is fetched while loading.
            doc = new XmlDocument
            {
                XmlResolver = null
            };
            if (File.Exists(xmlFilePath))
            {
                try
                {
                    using (StreamReader sr = new StreamReader(xmlFilePath))
                    {
                        var settings = new XmlReaderSettings();
                        settings.XmlResolver = null;  // Disable the XML Resolver to prevent external entity resolution
                        using (var reader = XmlReader.Create(sr, settings))
                        {
                            doc.Load(reader);
                        }
                    }
                    // If several Description nodes match, the last one that has a child wins.
                    // LastChild.Value is the text for a text node, but null when the last child is
                    // an element.
                    foreach (XmlNode node in doc.SelectNodes("/Step/Description"))
                    {
                        if (node.LastChild != null)
                        {
                            description = node.LastChild.Value;
                        }
                    }
                }
                catch (Exception)
                {
                    // Rethrowing with "throw;" keeps the stack trace, so load and parse errors
                    // reach the caller unchanged.
                    throw;
                }
            }
            return description;
        }
    }
}
