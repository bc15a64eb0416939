using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Utils;
using System.IO;
using Utils.Configuration;
using System.Security.AccessControl;

namespace Utils
{
    [XmlType("GeneralParameter")]
    public class GeneralParameter
    {
        public string Section { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string GrantlyValue { get; set; }
        public string Description { get; set; }
        public GlobalParameter.ParameterValueTypes Unit { get; set; }
        public string AndroidValue { get; set; }
        public string MaxValue { get; set; }
        public GeneralParameter()
        {
        }
    }

    /// <summary>
    /// List of Android and Logic parameters --singleton
    /// </summary>
    [XmlRoot(ElementName = "GeneralParameters", DataType = "string")]
    public class GeneralParameters : List<GeneralParameter>
    {
        /// <summary>
        /// Loaded lazily from the XML file; after ResetSinglton, the next Instance access reloads
        /// it.
        /// </summary>
        private static GeneralParameters _singleton = null;
        private object _generalParameterLock = null;
        private static Object _lock = new Object();

        /// <summary>
        /// Reset singleton
        /// </summary>
        public static void ResetSinglton()
        {
            _singleton = null;
        }

        /// <summary>
        /// Base singleton
        /// </summary>
        public static GeneralParameters Instance
        {
            get
            {
                // Double-checked locking, so only one thread deserializes at a time; ResetSinglton
                // does not take the lock.
                if (_singleton == null)
                {
                    lock (_lock)
                    {
                        if (_singleton == null)
                            _singleton = XmlUtils.Deserialize<GeneralParameters>(AppConfig.GeneralParametersXML, null);
                    }
                }
                return _singleton;
            }
        }

        /// <summary>
        /// Singleton initialization
        /// </summary>
        private GeneralParameters()
        {
            _generalParameterLock = new object();
        }

        /// <summary>
        /// Get values by section and name
        /// </summary>
        /// <param name="section"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetValuesBySectionAndName(GeneralParameterValueTypes generalParamValueType, string section, string name)
        {
            GeneralParameter param = new GeneralParameter();
            // Returns "0" when no parameter matches, but null when it matches and the chosen value
            // is not set.
            string paramToReturn = "0";
            // Instance methods read Instance rather than this, so they work on the current
            // shared list even if called on an older instance.
            param = Instance.FirstOrDefault(x => (x.Section == section) && (x.Name == name));
            if (param != null)
            {
                if (generalParamValueType == GeneralParameterValueTypes.ANDROID)
                    paramToReturn = param.AndroidValue;
                else if (generalParamValueType == GeneralParameterValueTypes.GRANTLY)
                    paramToReturn = param.GrantlyValue;
                else
                    paramToReturn = param.Value;

            }
            return paramToReturn;
        }

        /// <summary>
        /// get all the sections in the singleton
        /// </summary>
        /// <returns></returns>
        public List<string> SectionNames()
        {
            List<string> list = new List<string>();
            return Instance.Select(x => x.Section).Distinct().ToList();
        }

        /// <summary>
        /// get the appropirate paremeter
        /// </summary>
        /// <param name="section"></param>
        /// <param name="name"></param>
        /// <returns></returns>
       public GeneralParameter GetValuesBySectionAndName(string section, string name)
        {
            GeneralParameter param = new GeneralParameter();
            param = Instance.FirstOrDefault(x => (x.Section == section) && (x.Name == name));
            return param;
        }

        /// <summary>
        /// updates the xml file with a new setting
        /// </summary>
        public void UpdateGeneralParameters()
        {
            // Update XML file with new settings parameters
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(_singleton.GetType());
            // Overwrites the whole file with the current in-memory list.
            using (TextWriter textWriter = new StreamWriter(AppConfig.GeneralParametersXML))
            {
                serializer.Serialize(textWriter, _singleton);
                // Rereads the file's access rules and writes them back onto the same file.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    File.SetAccessControl(AppConfig.GeneralParametersXML, new FileSecurity(AppConfig.GeneralParametersXML, AccessControlSections.Access));
            }
        }

        /// <summary>
        /// Get list of parameters by section
        /// </summary>
        /// <param name="section"></param>
        /// <returns></returns>
        public List<GeneralParameter> Sections(string section)
        {
            List<GeneralParameter> list = new List<GeneralParameter>();

            // The lock is per instance and is not taken by any other member, so it does not
            // serialize against writers.
            lock (_generalParameterLock)
            {
                list = _singleton.Where(x => x.Section == section).ToList();
            }
            return list;
        }
    }
}
