using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Utils.Configuration;

namespace Utils.PlatfromDefinitions
{
    /// <summary>
    /// Entry for a single supported platform
    /// </summary>
    [XmlRoot(ElementName = "SupportedPlatform")]
    public class SupportedPlatform
    {
        [XmlAttribute(AttributeName = "BKCFileSource")]
        public string BKCFileSource { get; set; }
        [XmlAttribute(AttributeName = "Version")]
        public string Version { get; set; }
        [XmlElement(ElementName = "SKU")]
        public List<SKU> SKUs { get; set; }
        [XmlAttribute(AttributeName = "ID")]
        public string ID { get; set; }
        [XmlAttribute(AttributeName = "APSPlatformId")]
        public string APSPlatformVersion { get; set; }
        [XmlAttribute(AttributeName = "Title")]
        public string Title { get; set; }
        [XmlAttribute(AttributeName = "RootPackagesDir")]
        public string RootPackagesDir { get; set; }
        [XmlAttribute(AttributeName = "Soc")]
        public string Soc { get; set; }
        [XmlAttribute(AttributeName = "PackageDirectoryFormat")]
        public string PackageDirectoryFormat { get; set; }
        [XmlElement(ElementName = "SystemTool")]
        public List<SystemTool> SystemTools { get; set; }
        [XmlElement(ElementName = "MePowerRules")]
        public MePowerRules MePowerRules { get; set; }
        [XmlElement(ElementName = "FWSTSRules")]
        public FWSTSRules FWSTSRules { get; set; }
    }
    /// <summary>
    /// list of all supported platforms
    /// </summary>
    [XmlRoot(ElementName = "SupportedPlatforms")]
    public class SupportedPlatforms : List<SupportedPlatform>
    { }
    /// <summary>
    /// Singleton Holding Supported Platforms Definition -parsed from xml file
    /// </summary>
    public class SupportedPlatformsConfigurations
    {
        private static readonly ILog _debugLog = LogManager.GetLogger(typeof(SupportedPlatformsConfigurations));
        private static SupportedPlatformsConfigurations _instance;
        private SupportedPlatforms _supportedPlatforms;
        private static object _lock = new object();

        /// <summary>
        /// Only reached from Instance while _lock is held, so the definitions file is read at most
        /// once per successful construction.
        /// </summary>
        private SupportedPlatformsConfigurations()
        {
            if (_supportedPlatforms != null)
                return;
            LoadSupportedPlatformsDefinitions();
        }
        public List<SupportedPlatform> SupportedPlatforms
        {
            get
            {
                return _supportedPlatforms;
            }
        }
        /// <summary>
        /// The lock is taken on every read, not only the first. If loading throws, _instance stays
        /// null and the next access tries the load again.
        /// </summary>
        public static SupportedPlatformsConfigurations Instance
        {
            get
            {
                lock (_lock)
                {
                    return _instance ?? (_instance = new SupportedPlatformsConfigurations());
                }
            }
        }
        private void LoadSupportedPlatformsDefinitions()
        {
            string SupportedPlatformDefFile = AppConfig.SupportedPlatformsDefinitionFile;
            // Path comes from AppConfig. Any failure to read or parse propagates out of Instance
            // to the caller.
            _supportedPlatforms = XmlUtils.Deserialize<SupportedPlatforms>(SupportedPlatformDefFile, null);
        }
        /// <summary>
        /// search for specific tool under the specific platform, sku and windows bitness
        /// </summary>
        /// <param name="toolName"></param>
        /// <param name="platformID"></param>
        /// <param name="platformSize"></param>
        /// <param name="WinBits"></param>
        /// <returns></returns>
        public SystemTool SelectSystemTool(string toolName, string platformID, string platformSize, string WinBits)
        {
            // Never returns null. When the platform or tool is not found, Path and Command are
            // both empty strings.
            _debugLog.DebugFormat("<-- toolName= {0}", toolName);

            // If several platforms share an ID, only the first in file order is used.
            var currentPlatform = _supportedPlatforms.Where(s => s.ID == platformID).FirstOrDefault();
            _debugLog.DebugFormat("<-- currentPlatform= {0}", currentPlatform?.ID);

            var currentTool = currentPlatform != null ? currentPlatform.SystemTools.Where(s => s.Name.Equals(toolName)).FirstOrDefault() : null;
            string command = "";
            string path = "";
            if (currentTool != null)
            {
                _debugLog.DebugFormat("<-- currentTool= {0}", currentTool.Name);

                command = currentTool.Command;
                // Tool paths are always resolved under the application base directory, not the
                // current working directory.
                path = AppDomain.CurrentDomain.BaseDirectory;

                // Each separator-delimited segment SKU or WinBits is replaced; any other segment is
                // appended as is. For example, "Tools\SKU\WinBits\bin" becomes
                // base\Tools\<sku>\<WinBits>\bin. Enum.TryParse is case-sensitive here and also
                // accepts numeric segments, so a segment such as "1" reaches the switch.
                foreach (var part in currentTool.Path.Split(System.IO.Path.DirectorySeparatorChar))
                {
                    PackageDirectoryFormatItems pdItem;
                    if (Enum.TryParse(part, out pdItem))
                    {
                        switch (pdItem)
                        {
                            case PackageDirectoryFormatItems.SKU:
                                // Expects a SKU with this ID under the platform. The directory
                                // name is the SKU's PackageFolder.
                                var sku = currentPlatform.SKUs.FirstOrDefault(sku1 => sku1.ID.Equals(platformSize));

                                path = System.IO.Path.Combine(path, sku.PackageFolder);
                                break;
                            case PackageDirectoryFormatItems.WinBits:
                                path = System.IO.Path.Combine(path, WinBits.ToString());
                                break;
                            // A number or a member with nothing to put in its place stays as it is.
                            default:
                                path = System.IO.Path.Combine(path, part);
                                break;
                        }
                    }
                    else
                    {
                        path = System.IO.Path.Combine(path, part);
                    }
                }
            }
            return new SystemTool()
            {
                Path = path,
                Command = command
            };
        }
        /// <summary>
        /// select OS list according to Query Options: platform, sku and network
        /// </summary>
        /// <param name="platform"></param>
        /// <param name="sku"></param>
        /// <param name="Network"></param>
        /// <returns></returns>
        public List<string> SelectOSQuery(string platform, string sku, string Network)
        {
            // Returns the single entry "Windows" whatever arguments are given.
            return new List<string>
            {
                "Windows"
            };
        }
        /// <summary>
        /// Return the SKU list under specific platform id
        /// </summary>
        /// <param name="platformId"></param>
        /// <returns></returns>
        public List<SKU> SelectSkuQuery(string platformId)
        {
            // Single throws when the ID is missing or appears more than once. Returns a copy of
            // the SKU list.
            var currentPlatform = _supportedPlatforms.Single(s => s.ID == platformId);
            return currentPlatform.SKUs.ToList();
        }
        /// <summary>
        /// Return the platform type list under specific platform id and sku id
        /// </summary>
        /// <param name="platformId"></param>
        /// <param name="skuId"></param>
        /// <returns></returns>
        public List<PlatformTypeDefinition> SelectPlatformTypesQuery(string platformId, string skuId)
        {
            var currentPlatform = _supportedPlatforms.Single(s => s.ID == platformId);
            var currentSKU = currentPlatform.SKUs.Single(s => s.ID == skuId);
            // Returns the stored list itself, so changes made by the caller show up in the shared
            // definitions.
            return currentSKU.PlatformTypes;
        }
        /// <summary>
        /// return the network list under specific platform id ,sku id and platform type id
        /// </summary>
        /// <param name="platformId"></param>
        /// <param name="skuId"></param>
        /// <param name="platformTypeId"></param>
        /// <returns></returns>
        public List<NetworkInterfaceDefinition> SelectNetworkQuery(string platformId, string skuId, string platformTypeId)
        {
            // Each level uses Single, so a missing or repeated platform, SKU or type ID throws.
            return _supportedPlatforms.Single(s => s.ID == platformId).SKUs.Single(s => s.ID == skuId).PlatformTypes.Single(s => s.Type == platformTypeId).Networks;
        }
    }
}
