/*
 * Identifies the running platform from WMI. GetSupportedPlatformByCPUID takes a five-character
 * slice of the first processor's ProcessorId and looks it up in the CPUID list of the XML mappings
 * file. It keeps the platform code before the first underscore of the matched value and turns
 * known codes into a display string, or an empty string otherwise. GetPlatformChassisType
 * classifies the first Win32_ComputerSystem row by its PCSystemType.
 */
using log4net;
using PowerDataStructure;
using System;
using System.Linq;
using System.Management;
using System.Xml.Serialization;
using Utils.CPUIDUtils.DataStructures;
using Utils.Configuration;
using Utils.PlatfromDefinitions;

namespace Utils.CPUIDUtils
{
    public class PlatformDetectionUtils
    {
        private static readonly ILog _debugLog = log4net.LogManager.GetLogger(typeof(Utils.CPUIDUtils.PlatformDetectionUtils));
        public static string GetSupportedPlatformByCPUID()
        {
            _debugLog.Debug("GetSupportedPlatformByCPUID() -- start");
            var sku = GetCurrentCPUID();
            _debugLog.DebugFormat("currentCPUID {0}", sku);
            var platformStr = GetPlatformStrbyCPUID(sku);
            _debugLog.DebugFormat("platformStrByCPUID: {0}",platformStr);
            var supportedPlatform = "";
            // Unknown or empty codes, including a failed lookup, return an empty string; SKL and
            // SKYLAKE give the same text.
            switch (platformStr)
            {
                case "SKL":
                case "SKYLAKE":
                    supportedPlatform = "ME11.0-11.8 Skylake";
                    break;
                case "KBL":
                    supportedPlatform = "ME11.6-11.8 Kabylake";
                    break;
                case "CFL":
                    supportedPlatform = "ME12 CoffeeLake";
                    break;
                case "CNL":
                    supportedPlatform = "ME12 CannonLake";
                    break;
                default:
                    break;
            }
            return supportedPlatform;
        }

        private static string GetPlatformStrbyCPUID(string CPUID)
        {
           _debugLog.DebugFormat("GetPlatformStrbyCPUID");
            var platformStr = "";
            // The mappings file is read and deserialized again on every call.
            var dataSource = XmlUtils.Deserialize<Mappings>(AppConfig.CPUIDMappingsFile, null);

            // Matching is by substring, so the id only has to appear somewhere inside a key; if
            // several keys contain it SingleOrDefault throws, and an empty id matches every key.
            var mapObjforCPU = dataSource.CPUID.Item.SingleOrDefault(x => x.Key.Contains(CPUID));
            _debugLog.DebugFormat("mapObjforCPU, key {0}, value {1}",mapObjforCPU?.Key,mapObjforCPU?.Value);
            if (mapObjforCPU != null)
            {
                // For example, a value of KBL_H gives KBL; a value without an underscore is used
                // whole.
                platformStr = mapObjforCPU.Value.Split('_')[0];
                _debugLog.DebugFormat("platformStr {0}",platformStr);
            }
            return platformStr;
        }

        private static String GetCurrentCPUID()
        {
            String ret = "";
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_Processor"))
            {
                foreach (ManagementObject obj in searcher.Get())
                {
                    ret = obj["ProcessorId"].ToString();
                    // Keeps five characters starting at index 11, so the id must be at least 16
                    // characters long; only the first processor is read, and with no rows the
                    // result stays empty.
                    ret = ret.Substring(11, 5);
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Reads PCSystemType from the first computer system; 1 and 3 (workstation) map to desktop,
        /// 2 to mobile, 4, 5 and 7 (enterprise, SOHO and performance servers) to server, anything
        /// else to None.
        /// </summary>
        public static PlatformType GetPlatformChassisType()
        {
            int chassisType = 0;
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_ComputerSystem"))
            {
                foreach (ManagementObject obj in searcher.Get())
                {
                    _debugLog.DebugFormat("PCSystemType {0}",obj["PCSystemType"]);

                    // With no row, chassisType stays 0 and maps to None; a non-numeric value makes
                    // int.Parse throw.
                    chassisType = int.Parse(obj["PCSystemType"].ToString());
                    break;
                }
            }
            switch (chassisType)
            {
                case 1:
                case 3:
                    return PlatformType.Desktop;
                case 2:
                    return PlatformType.Mobile;
                case 4:
                case 5:
                case 7:
                    return PlatformType.Server;
                default:
                    return PlatformType.None;
            }
        }
    }
}
