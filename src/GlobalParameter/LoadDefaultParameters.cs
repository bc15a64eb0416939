/*
 * Keeps a process-wide snapshot of parameter values in XML files under the application's base
 * directory, so they can be read back later. SaveOriginalValuesToXMLFile copies every parameter
 * from GlobalParameterManager into a Package element keyed by CurrentPackageName;
 * SaveGeneralOriginalValuesToXMLFile does the same for a caller's dictionary under a named
 * Section. Both call CreateXMLFile first, which reports "Created", "Found" or an exception
 * message, and add an entry only when CheckExist finds none with that key, so the first saved
 * values are kept. GetOriginalParameters reads one entry back into the shared OriginalValues
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Utils.GlobalParameter
{
    public class LoadDefaultParameters
    {
        /// <summary>
        /// Created lazily by Instance, which checks for null both outside and inside the lock so
        /// only one instance is built even with concurrent first calls.
        /// </summary>
        private static LoadDefaultParameters _singleton;
        private static readonly object _lock = new object();
        /// <summary>
        /// Filled by GetOriginalParameters, which clears it first and returns this same dictionary,
        /// so a later call or Clear changes what earlier callers hold.
        /// </summary>
        public Dictionary<string, string> OriginalValues;
        public string ProjectPath;
        public string XMLFileName;
        public string CurrentPackageName;
        public string PreviousPackageName;

        public static LoadDefaultParameters Instance
        {
            get
            {
                if (_singleton == null)
                {
                    lock (_lock)
                    {
                        if (_singleton == null)
                        {
                            _singleton = new LoadDefaultParameters();
                        }
                    }
                }
                return _singleton;
            }
        }

        private LoadDefaultParameters()
        {
            OriginalValues = new Dictionary<string, string>();
            // The application domain's base directory; both save methods write their files here.
            ProjectPath = AppDomain.CurrentDomain.BaseDirectory;
            XMLFileName = "DefaultParameters.xml";
        }

        public bool SaveOriginalValuesToXMLFile()
        {
            // Keep the current values.
            Dictionary<string, string> original = new Dictionary<string, string>();
            // The snapshot is taken before any file work, so the XML holds the values as they are
            // at the time of this call.
            foreach (string parameterName in GlobalParameterManager.Instance.Names)
                original.Add(parameterName, GlobalParameterManager.Instance[parameterName]);

            bool success = true;
            var serializer = new XmlSerializer(typeof(string), new XmlRootAttribute { ElementName = "Parameters" });
            // Tree used when the file is new: a Packages root with one Package whose Path
            // attribute is CurrentPackageName and one Parameter per entry carrying Name and value
            // attributes.
            XElement xml = new XElement("Packages",
                   new XElement("Package",
                   new XAttribute("Path", CurrentPackageName),
                         new XElement("Parameters",
                                   from m in original
                                   select new XElement("Parameter",
                                         new XAttribute("Name", m.Key),
                                         new XAttribute("value", m.Value)
                                   ))));

            // Save the original values into the XML file.
            string directoryStatus = CreateXMLFile(ProjectPath,XMLFileName, "");      
 
            // "Created" means CreateXMLFile has just written a file holding only an XML
            // declaration, since Root is empty, so the whole file is replaced by the new tree.
            if (!string.IsNullOrEmpty(directoryStatus) && directoryStatus == "Created")
            {
                xml.Save(Path.Combine(Instance.ProjectPath, Instance.XMLFileName));
            }
            else if (directoryStatus == "Found")
            {
                // Check if the Package and it"s original values were saved before.
                if (CheckExist(Path.Combine(Instance.ProjectPath, Instance.XMLFileName), Instance.CurrentPackageName))
                {
                    // The values are allready saved, we don"t want to override an exists values.
                    return true;
                }

                // An existing file is loaded and the new Package is appended under its Packages
                // root; the outer XElement call copies the inner Package, so one Package is added.
                XDocument doc = XDocument.Load(Path.Combine(Instance.ProjectPath, Instance.XMLFileName));
                xml = doc.Element("Packages");
                xml.Add(new XElement(
                              new XElement("Package",
                              new XAttribute("Path", CurrentPackageName),
                                    new XElement("Parameters",
                                              from m in original
                                              select new XElement("Parameter",
                                                    new XAttribute("Name", m.Key),
                                                    new XAttribute("value", m.Value)
                                              )))));

                doc.Save(Path.Combine(Instance.ProjectPath, Instance.XMLFileName));
            }
            else
                success = false;
            // Any status other than "Created" or "Found" is an exception message from
            // CreateXMLFile, so the method returns false without writing.
            return success;
        }

        /// <summary>
        /// Same flow as the package save, but with a Sections/Section layout, the caller's
        /// dictionary and file name, and CheckExist in section mode.
        /// </summary>
        public bool SaveGeneralOriginalValuesToXMLFile(string sectionName, string xmlFileName, Dictionary<string, string> originalValues)
        {
            bool success = true;
            XElement xml = new XElement("Sections",
                   new XElement("Section",
                   new XAttribute("Name", sectionName),
                         new XElement("Parameters",
                                   from m in originalValues
                                   select new XElement("Parameter",
                                         new XAttribute("Name", m.Key),
                                         new XAttribute("value", m.Value)
                                   ))));

            // Save the original values into the XML file.
            string directoryStatus = CreateXMLFile(ProjectPath, xmlFileName);

            if (!string.IsNullOrEmpty(directoryStatus) && directoryStatus == "Created")
            {
                xml.Save(Path.Combine(ProjectPath, xmlFileName));
            }
            else if (directoryStatus == "Found")
            {
                // Check if the section and it"s original values were saved before.
                if (CheckExist(Path.Combine(ProjectPath, xmlFileName), sectionName, true))
                {
                    // The values are allready saved, we don"t want to override an exists values.
                    return true;
                }

                XDocument doc = XDocument.Load(Path.Combine(ProjectPath, xmlFileName));
                xml = doc.Element("Sections");
                xml.Add(new XElement(
                              new XElement("Section",
                              new XAttribute("Name", sectionName),
                                    new XElement("Parameters",
                                              from m in originalValues
                                              select new XElement("Parameter",
                                                    new XAttribute("Name", m.Key),
                                                    new XAttribute("value", m.Value)
                                              )))));

                doc.Save(Path.Combine(ProjectPath, xmlFileName));
            }
            else
                success = false;
            return success;
        }

        /// <summary>
        /// Creates the file only when it is missing and returns "Created", "Found" or the caught
        /// exception's message, which callers compare as plain strings. The existence check uses
        /// only the file-name part of xmlFileName under FilePath.
        /// </summary>
        public string CreateXMLFile(string FilePath, string xmlFileName, string Root = "")
        {
            string status = "Created";

            // Combine the base folder with your specific folder.
            string fileLocation = Path.Combine(FilePath, Path.GetFileName(xmlFileName));

            if (File.Exists(fileLocation))
            {
                status = "Found";
            }
            else
            {
                try
                {
                    // With an empty Root the file gets only an XML declaration marked standalone
                    // and no root element; the save methods then overwrite it with a full tree.
                    if (string.IsNullOrEmpty(Root))
                    {
                        using (var xmlWriter = new XmlTextWriter(fileLocation,System.Text.Encoding.UTF8))
                        {
                            xmlWriter.WriteStartDocument(true);
                            xmlWriter.Close();
                        }
                    }
                    else
                    {
                        // With a root name, an empty element of that name is saved under
                        // ProjectPath rather than FilePath.
                        XElement xml = new XElement(Root);
                        xml.Save(Path.Combine(ProjectPath, xmlFileName));
                    }

                }
                catch (Exception ex)
                {
                    // Failures are turned into a status string instead of being thrown.
                    status = ex.Message;
                }
            }
            return status;
        }

        /// <summary>
        /// Returns null when the file is missing, the key is not found or no element matches;
        /// otherwise returns the refilled OriginalValues.
        /// </summary>
        public Dictionary<string, string> GetOriginalParameters(string XMLPath, string PackageName, bool IsGeneral = false)
        {
            if (!File.Exists(XMLPath))
                return null;

            if (!CheckExist(XMLPath, PackageName, IsGeneral))
                return null;

            XDocument xml = XDocument.Load(XMLPath);
            IEnumerable<XElement> loops;
            if (!IsGeneral)
            {
                // Keeps Package elements with no child element named Path, since the key is an
                // attribute; Packages written by this class have no such child, so every one
                // passes.
                loops = from aDate in xml.Descendants("Package")
                        where !aDate.Elements("Path").Any()
                        select aDate;
            }
            else
            {
                loops = from aDate in xml.Descendants("Section")
                        where !aDate.Elements("Name").Any()
                        select aDate;
            }

            XElement newLoop;
            if (!IsGeneral)
            {
                // Picks the first Package whose Path attribute equals PackageName, compared
                // ordinally and case-sensitively; later duplicates are ignored.
                newLoop = (from r in loops
                           where r.Attribute("Path").Value.Equals(PackageName)
                           select r).FirstOrDefault();
            }
            else
            {
                newLoop = (from r in loops
                           where r.Attribute("Name").Value.Equals(PackageName)
                           select r).FirstOrDefault();
            }

            if (newLoop != null)
            {
                var elements = from aDate in newLoop.Descendants("Parameter")
                               where !aDate.Elements("Name").Any()
                               select aDate;

                // Cleared only once a match is found, so a failed lookup leaves the previous
                // values in place.
                Clear();
                foreach (var item in elements)
                {
                    // Relies on the attribute order the save methods write, Name first and value
                    // last; Name="Timeout" value="30" gives Timeout mapped to 30.
                    string name = item.FirstAttribute.Value;
                    string value = item.LastAttribute.Value;
                    // A repeated parameter name keeps its first value.
                    if (!OriginalValues.ContainsKey(name))
                        OriginalValues.Add(name, value);
                }
                return OriginalValues;
            }
            else
                return null;
        }

        /// <summary>
        /// Any load or parse error is caught and reported as not found, so callers treat an
        /// unreadable file like a missing entry.
        /// </summary>
        private static bool CheckExist(string XMLPath, string PackageName, bool IsGeneral = false)
        {
            if (!File.Exists(XMLPath))
                return false;

            try
            {
                XDocument xml = XDocument.Load(XMLPath);
                IEnumerable<XElement> loops = null;

                if (IsGeneral)
                {
                    loops = from aDate in xml.Descendants("Section")
                            where !aDate.Elements("Name").Any()
                            select aDate;
                }
                else
                {
                    loops = from aDate in xml.Descendants("Package")
                            where !aDate.Elements("Path").Any()
                            select aDate;
                }

                foreach (var item in loops)
                {
                    // Compares the first attribute rather than a named one; in files written here
                    // that is Path for packages and Name for sections.
                    if (item.FirstAttribute.Value.Equals(PackageName))
                        return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Empties the shared dictionary, which also empties any result already returned by
        /// GetOriginalParameters.
        /// </summary>
        public void Clear()
        {
            OriginalValues.Clear();
        }
    }
}
