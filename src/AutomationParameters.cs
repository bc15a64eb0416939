/*
 * Holds automation parameters as XML-mapped sections of name/value entries, loaded from the
 * configured file on first access to Instance and kept as one shared object. Lookups search that
 * shared object by section name and then by parameter name. Saving writes the shared object back
 * over the file and then drops it, so the next Instance access reads the file again.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Xml.Serialization;

namespace Utils
{
    [System.Xml.Serialization.XmlRoot(ElementName = "Section")]
    public class Section
    {
        [System.Xml.Serialization.XmlElement(ElementName = "AutomationParameter")]
        public List<AutomationParameter> AutomationParameter { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Name")]
        public string SectionName { get; set; }

        /// <summary>
        /// Defaults to true when the attribute is absent from the XML.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "EditableByUser")]
        public bool EditableByUser { get; set; } = true;

        [System.Xml.Serialization.XmlAttribute(AttributeName = "Description")]
        public string Description { get; set; }


    }

    [XmlRoot("AutomationParameters")]
    public class AutomationParameters : List<Section>
    {
        private static AutomationParameters _singleton = null;
        private static object _lock = new object();
        private object _AutomationParameterLock;

        private AutomationParameters()
        {
            _AutomationParameterLock = new object();
        }
        private static void ResetSingleton()
        {
            _singleton = null;
        }
        /// <summary>
        /// Double-checked locking: the lock is taken only while no instance exists, and the second
        /// null test stops two threads from both loading the file.
        /// </summary>
        public static AutomationParameters Instance
        {
            get
            {
                if (_singleton == null)
                    lock (_lock)
                    {
                        if (_singleton == null)
                            _singleton = XmlUtils.Deserialize<AutomationParameters>(Configuration.AppConfig.AutomationParametersXML, null);

                        return _singleton;
                    }

                return _singleton;
            }

        }

        /// <summary>
        /// Returns an empty string when the section or the parameter is missing; when names are
        /// duplicated, the first match wins.
        /// </summary>
        public string GetValuesBySectionAndName (string Section, string Name)
        {
             AutomationParameter ap= null;

             string Value = "";

             // Reads the current singleton, loaded again after a save, rather than this instance.
             Section section = Instance.FirstOrDefault(x => x.SectionName == Section);

             if (section != null)
             {
                 ap = section.AutomationParameter.FirstOrDefault(p => p.Name == Name);
             }

             if (ap != null)
             {
                 Value = ap.Value;
             }

            return Value;
        }

        /// <summary>
        /// Returns null when the section exists but holds no parameter with that name.
        /// </summary>
        public static AutomationParameter GetAutomationParameter(string Section, string Name)
        {
            AutomationParameter ap = new AutomationParameter();

            ap = Instance.FirstOrDefault(x => x.SectionName == Section).AutomationParameter.FirstOrDefault(p => p.Name == Name);

            return ap;
        }

        private static void UpdateAutomationParameter()
        {
            XmlSerializer xmlSerializer = new XmlSerializer(Instance.GetType());



            // Writes the in-memory singleton, loaded again after a save, back over the configured file.
            using (TextWriter writer = new StreamWriter(Configuration.AppConfig.AutomationParametersXML))
            {
                xmlSerializer.Serialize(writer, Instance);

                // On Windows NT platforms only, the file's current access rules are read and
                // applied back to it while the writer is still open.
                if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT)
                    File.SetAccessControl(
                        Configuration.AppConfig.AutomationParametersXML,
                        new FileSecurity(Configuration.AppConfig.AutomationParametersXML, AccessControlSections.Access));
            }
        }

        /// <summary>
        /// After ResetSingleton, changes made through references taken from Instance before the
        /// save no longer reach later lookups, which use the reloaded object.
        /// </summary>
        public void UpdateParametersFile()
        {
            UpdateAutomationParameter();
            ResetSingleton();
        }
    }
}
