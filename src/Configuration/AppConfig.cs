/*
 * Exposes the application's appSettings entries as typed static properties, each reading
 * ConfigurationManager afresh on every access, with nothing cached in this class. Path-valued
 * entries fall back to CURRENT_LOCATION when their key is absent, then pass through
 * GetAbsolutePath, which anchors dot-prefixed paths at the app domain's base directory and
 * normalizes the result. Every flag treats a missing key as false, though the flags differ in how
 * they read other text. The two WSMAN timeouts default to 10, and a few plain strings have fixed
 * defaults. CreateExcelReport is the only setting written back: it saves the exe configuration and
 * refreshes appSettings so later reads see the change. The three image-handling path properties
 * instead return fixed relative paths and create those directories whenever they are read.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace Utils.Configuration
{
    public static class AppConfig
    {
        /// <summary>
        /// Decimal value; ApsLptPort parses its key as hexadecimal, so a configured "378" yields
        /// this same 888.
        /// </summary>
        public const int DefaultApsLptPort = 888;
        /// <summary>
        /// Fallback for absent path keys; GetAbsolutePath turns it into the base directory itself,
        /// for example C:\App\ when the base directory is C:\App\.
        /// </summary>
        private const string CURRENT_LOCATION = ".\\";
        #region ConfigSection

        #region AppSettings

        #region Files&Directory
        public static string CPUIDMappingsFile
        {
            get
            {
                // Only null is replaced by the ?? fallback, so a key that is present but blank
                // reaches GetAbsolutePath as a blank string and throws there; the same holds for
                // every path property below that uses this pattern.
                return GetAbsolutePath(ConfigurationManager.AppSettings["CPUIDMappingsFile"] ?? CURRENT_LOCATION);
            }
        }


        public static string PrerequisitDownloadPath
        {
            get
            {

                return GetAbsolutePath(ConfigurationManager.AppSettings["DownloadInformationPath"] ?? CURRENT_LOCATION);
            }
        }

        public static string OriginalPrerequisitDownloadPath
        {
            get
            {
                return GetAbsolutePath(ConfigurationManager.AppSettings["OriginalDownloadInformationPath"] ?? CURRENT_LOCATION);
            }
        }


        public static bool EnablePreWorkGeneration
        {
            get
            {
                bool unitTest;
                // bool.TryParse accepts only true or false, in any letter case and with
                // surrounding white space; anything else, including a missing key, counts as
                // false.
                var isUnitTestKeyExists = bool.TryParse(ConfigurationManager.AppSettings["EnablePreWorkGeneration"], out unitTest);
                if (!isUnitTestKeyExists)
                    return false;
                return unitTest;
            }
        }

        /// <summary>
        /// Generic lookup for keys that have no property of their own. With isPath false, a missing
        /// key becomes an empty string and any other value is returned as written. With isPath
        /// true, the value is resolved like the path properties: a missing key gives the base
        /// directory, and .\Logs becomes BaseDirectory\Logs.
        /// </summary>
        public static string GetKey(bool isPath, string keyName)
        {
            string result = ConfigurationManager.AppSettings[keyName];
            if (!isPath)
            {
                result = result ?? string.Empty;
                return result;
            }
            result = result ?? CURRENT_LOCATION;

            return GetAbsolutePath(result);
        }

        

        //config file contains key maps on a specific platform
        public static string KeyboardEmmulatorMeBxMappingFile
        {
            get { return GetAbsolutePath(ConfigurationManager.AppSettings["KeyboardEmmulatorMeBxMappingFile"] ?? CURRENT_LOCATION); }
        }
        public static string KeyboardEmmulatorBiosDesktopMappingFile
        {
            get { return GetAbsolutePath(ConfigurationManager.AppSettings["KeyboardEmmulatorBiosDesktopMappingFile"] ?? CURRENT_LOCATION); }
        }
        public static string KeyboardEmmulatorBiosMobileMappingFile
        {
            get { return GetAbsolutePath(ConfigurationManager.AppSettings["KeyboardEmmulatorBiosMobileMappingFile"] ?? CURRENT_LOCATION); }
        }
        public static string KeyboardEmmulatorBiosMobileHMappingFile
        {
            get { return GetAbsolutePath(ConfigurationManager.AppSettings["KeyboardEmmulatorBiosMobileHMappingFile"] ?? CURRENT_LOCATION); }
        }
        public static string KeyboardEmmulatorKeysMappingFile
        {
            get { return GetAbsolutePath(ConfigurationManager.AppSettings["KeyboardEmmulatorKeysMappingFile"] ?? CURRENT_LOCATION); }
        }

        #region Platform Auxiliary Files

        public static string SupportedPlatformsDefinitionFile
        {
            get
            {
                return GetAbsolutePath(ConfigurationManager.AppSettings["SupportedPlatformsDefinitionFile"] ?? CURRENT_LOCATION);
            }
        }

        public static string PlatformDevicesStatusCodesFile
        {
            get
            {
                return GetAbsolutePath(ConfigurationManager.AppSettings["PlatformDevicesStatusCodesFile"] ?? CURRENT_LOCATION);
            }

        }
        public static string ConfigLayoutSettingsPath
        {
            get
            {
                string result = ConfigurationManager.AppSettings["ConfigLayoutSettingsPath"];
                result = result ?? CURRENT_LOCATION;
                return GetAbsolutePath(result);
            }
        }
        #endregion

        #endregion File&Directory

        #region DeviceTimeout
        public static int WSMANTimeoutWLAN
        {
            get
            {
                string result = ConfigurationManager.AppSettings["WSMANTimeoutWLAN"];
                int res = 0;
                // Any integer that parses is returned as is, including 0 or a negative number;
                // only a missing or non-numeric value falls back to 10.
                if (int.TryParse(result, out res))
                {
                    return res;
                }
                return 10;
            }
        }
        public static int WSMANTimeoutLAN
        {
            get
            {
                string result = ConfigurationManager.AppSettings["WSMANTimeoutLAN"];
                int res = 0;
                // Same rule as WSMANTimeoutWLAN, read from its own key.
                if (int.TryParse(result, out res))
                {
                    return res;
                }
                return 10;
            }
        }
        #endregion DeviceTimeout

        #region ResultsLogs

        public static string ResultsLogsLocation
        {
            get
            {

                return GetAbsolutePath(ConfigurationManager.AppSettings["ResultsLogsLocation"] ?? CURRENT_LOCATION);
            }
        }

        public static string HTMLLogsFormatLocation
        {
            get
            {
                return GetAbsolutePath(ConfigurationManager.AppSettings["HTMLLogsFormatLocation"] ?? CURRENT_LOCATION);
            }
        }

        public static string ResultsLogsBaseFileName
        {
            get
            {
                // Not resolved through GetAbsolutePath, unlike the location properties, so the raw
                // key text or the fixed default file name comes back unchanged.
                return ConfigurationManager.AppSettings["ResultsLogsBaseXmlName"] ?? "BaseLog.xml";
            }
        }

        /// <summary>
        /// The page whose answer tells PrerequisiteInstallManager that the internet is reachable.
        /// </summary>
        public static string InternetConnectionCheckUrl
        {
            get
            {
                return ConfigurationManager.AppSettings["InternetConnectionCheckUrl"] ?? "http://clients3.google.com/generate_204";
            }
        }

        /// <summary>
        /// Where Magician sends the wake-on-LAN packet: the limited broadcast unless set.
        /// </summary>
        public static string WakeOnLanAddress
        {
            get
            {
                return ConfigurationManager.AppSettings["WakeOnLanAddress"] ?? "255.255.255.255";
            }
        }

        public static string SystemScopeOutputFileName
        {
            get
            {
                return ConfigurationManager.AppSettings["SystemScopeOutputFileName"] ?? "SystemScopeLog.html";
            }
        }

        public static string ResultsExcelLogsLocation
        {
            get
            {
                return GetAbsolutePath(ConfigurationManager.AppSettings["ResultsExcelLogsLocation"] ?? CURRENT_LOCATION);
            }
        }

        #endregion

        public static string PluginsDir
        {
            get
            {
                return GetAbsolutePath(ConfigurationManager.AppSettings["PluginsDir"] ?? CURRENT_LOCATION);
            }
        }

        public static string PrerequisitePluginsDir
        {
            get
            {
                return GetAbsolutePath(ConfigurationManager.AppSettings["PrerequisitePluginsDir"] ?? CURRENT_LOCATION);
            }
        }

        public static string ConfigurationDir
        {
            get
            {
                return GetAbsolutePath(ConfigurationManager.AppSettings["ConfigurationDir"] ?? CURRENT_LOCATION);
            }
        }

        public static string ExternalFilesDir
        {
            get
            {
                return GetAbsolutePath(ConfigurationManager.AppSettings["ExternalFilesDir"] ?? CURRENT_LOCATION);
            }
        }

        public static string ExtensionsDir
        {
            get
            {
                return GetAbsolutePath(ConfigurationManager.AppSettings["ExtensionsDir"] ?? CURRENT_LOCATION);
            }
        }

        public static string ExtensionsManifestInfo
        {
            get
            {
                return GetAbsolutePath(ConfigurationManager.AppSettings["ExtensionsManifestInfo"] ?? CURRENT_LOCATION);
            }
        }

        public static string AddinsParentDir
        {
            get
            {
                return GetAbsolutePath(ConfigurationManager.AppSettings["AddinsParentDir"] ?? CURRENT_LOCATION);
            }
        }

        public static bool ShowIncludeSysScope
        {
            // Convert.ToBoolean gives false for a missing key but throws FormatException for text
            // other than true or false, unlike the TryParse-based flags.
            get { return Convert.ToBoolean(ConfigurationManager.AppSettings["ShowIncludeSysScope"]); }
        }

        public static bool CreateExcelReport
        {
            get
            {
                bool retVal;
                var parseSucceeded = bool.TryParse(ConfigurationManager.AppSettings["CreateExcelReport"],
                                                   out retVal);
                return (parseSucceeded && retVal);
            }
            set
            {
                // Skips the file write when the current value already matches, so repeated
                // assignments do not rewrite the exe configuration.
                if (value == CreateExcelReport)
                    return;
                System.Configuration.Configuration cfg = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                // Removing before adding leaves a single entry carrying the new value, whether or
                // not the key existed before.
                cfg.AppSettings.Settings.Remove("CreateExcelReport");
                cfg.AppSettings.Settings.Add("CreateExcelReport", value.ToString());
                // Saves to the exe configuration file; the second argument forces the save even if
                // the section is not marked as changed.
                cfg.Save(ConfigurationSaveMode.Modified, true);
                // Without this refresh ConfigurationManager would keep serving its cached
                // appSettings section, and the getter above would go on reporting the old value.
                ConfigurationManager.RefreshSection("appSettings");

            }
        }

        public static int DeafultPlatformVersion
        {
            get
            {
                // Convert.ToInt32 returns 0 for a missing key and throws FormatException for
                // non-numeric text.
                return Convert.ToInt32(ConfigurationManager.AppSettings["DeafultPlatformVersion"]);
            }
        }

        public static int ApsLptPort
        {
            get
            {
                // The second argument parses the value as hexadecimal: "378" gives 3*256 + 7*16 +
                // 8 = 888. A missing key yields 0, and characters outside 0-9 and A-F throw.
                return Convert.ToInt32(ConfigurationManager.AppSettings["ApsLptPort"], 16);

            }
        }

        public static string TempPath
        {
            get { return GetAbsolutePath(ConfigurationManager.AppSettings["TempPath"] ?? CURRENT_LOCATION); }
        }

        public static string PacakgesDir
        {
            get { return GetAbsolutePath(ConfigurationManager.AppSettings["PacakgesDir"] ?? CURRENT_LOCATION); }
        }

        public static string SutsFile
        {
            get { return GetAbsolutePath(ConfigurationManager.AppSettings["SUTsFile"] ?? CURRENT_LOCATION); }
        }

        public static string GeneralParametersXML
        {
            get { return GetAbsolutePath(ConfigurationManager.AppSettings["GeneralParametersXML"] ?? CURRENT_LOCATION); }
        }

        public static string AutomationParametersXML
        {
            get { return GetAbsolutePath(ConfigurationManager.AppSettings["AutomationParametersXML"] ?? CURRENT_LOCATION); }
        }

        public static string AutomationParametersOriginalXML
        {
            get { return GetAbsolutePath(ConfigurationManager.AppSettings["AutomationParametersOriginalXML"] ?? CURRENT_LOCATION); }
        }

        public static string PowerSettingsXML
        {
            get { return GetAbsolutePath(ConfigurationManager.AppSettings["PowerSettingsXML"] ?? CURRENT_LOCATION); }
        }

        public static string ParametersConfigurationXML
        {
            get { return GetAbsolutePath(ConfigurationManager.AppSettings["ParametersConfigurationXML"] ?? CURRENT_LOCATION); }
        }

        public static string GeneralParametersOriginalValuesXML
        {
            get { return GetAbsolutePath(ConfigurationManager.AppSettings["GeneralParametersOriginalValuesXML"] ?? CURRENT_LOCATION); }
        }

        public static bool EnableEditMode
        {
            get
            {
                var editableMode = ConfigurationManager.AppSettings["EnableEditMode"];
                // Any non-empty value other than false, compared case-insensitively, enables the
                // mode, so "0" or "no" count as true.
                if (string.IsNullOrEmpty(editableMode) || Convert.ToString(false).ToLower() == editableMode.ToLower())
                {
                    return false;
                }
                return true;
            }
        }

        public static bool EnablePluginsMenu
        {
            get
            {
                string editableMode = ConfigurationManager.AppSettings["EnablePluginsMenu"];
                // Same rule as EnableEditMode: only an empty value or false turns the menu off.
                if (string.IsNullOrEmpty(editableMode) || Convert.ToString(false).ToLower() == editableMode.ToLower())
                {
                    return false;
                }
                return true;
            }
        }

        public static string SutsValidationFile
        {
            get
            {
                return GetAbsolutePath(ConfigurationManager.AppSettings["SUTsValidationFile"] ?? CURRENT_LOCATION);
            }
        }

        public static bool EnableAps3UsbAutoSwitch
        {
            get
            {
                bool val;
                var isSucceeded = bool.TryParse(ConfigurationManager.AppSettings["EnableAPS3USBAutoSwitch"], out val);
                return isSucceeded ? val : false;
            }
        }

        public static string SpreadSheetDefinitionFile
        {
            get
            {
                return GetAbsolutePath(ConfigurationManager.AppSettings["SpreadSheetDefinition"] ??
                       CURRENT_LOCATION);
            }
        }

        public static string RunMultipleMEXMLFile
        {
            get
            {
                return
                    GetAbsolutePath(ConfigurationManager.AppSettings["RunMultipleMEXML"] ??
                     CURRENT_LOCATION);
            }
        }
        public static string RunMultipleTXEXMLFile
        {
            get
            {
                return
                    GetAbsolutePath(ConfigurationManager.AppSettings["RunMultipleTXEXML"] ??
                     CURRENT_LOCATION);
            }
        }

        public static bool KillChildProcess
        {
            get
            {
                bool val;
                var isSucceeded = bool.TryParse(ConfigurationManager.AppSettings["KillChildProcess"], out val);
                return isSucceeded ? val : false;
            }
        }

        public static string OsConfigurationsXmlFile
        {
            get
            {
                return (GetAbsolutePath(ConfigurationManager.AppSettings["OsConfigurationsXML"] ?? CURRENT_LOCATION));
            }
        }
        public static DateTime ReleaseDateOfPETS
        {
            get
            {
                var s = ConfigurationManager.AppSettings["ReleaseDateOfPETS"];
                DateTime result = new DateTime();
                CultureInfo culture = new CultureInfo("en-US");

                // Accepts only an exact match of two-digit month and day, four-digit year and a
                // 12-hour clock time with seconds, read with en-US rules; an hour from 13 to 23 or
                // a missing seconds field fails the parse.
                if (!string.IsNullOrWhiteSpace(s) && DateTime.TryParseExact(s, "MM/dd/yyyy hh:mm:ss", culture, DateTimeStyles.None, out result))
                    return result;
                // Any other value falls back to the current time, so the result then differs from
                // call to call.
                return DateTime.Now;

            }
        }

        /// <summary>
        /// Resolves a configured path to a full path. Null, empty or white-space input throws
        /// ArgumentNullException. Only input whose first character is a dot is anchored at the app
        /// domain's base directory. Other relative paths are resolved by Path.GetFullPath against
        /// the process current directory, and rooted paths are only normalized.
        /// </summary>
        public static string GetAbsolutePath(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                throw new ArgumentNullException("str");
            string s = str;
            if (str[0] == '.')
            {
                // Plain concatenation: with a base directory of C:\App\, input ..\Data becomes
                // C:\App\..\Data, which GetFullPath below collapses to C:\Data.
                s = AppDomain.CurrentDomain.BaseDirectory + str;
            }
            s = Path.GetFullPath(s);
            return s;
        }

        public static string ImagePath
        {
            get
            {
                return GetAbsolutePath(ConfigurationManager.AppSettings["ImagePath"] ?? CURRENT_LOCATION);
            }
        }

        public static string DumpedImagesConstPath
        {
            get
            {
                // Relative path not passed through GetAbsolutePath, so the directory creation and
                // the callers both resolve it against the process current directory, which can
                // differ from the base directory.
                string path = @"Extensions\HandleImages\DumpedImages";
                // Runs on every read; CreateDirectory does nothing when the directory already
                // exists and also creates any missing parent folders.
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static string XmlsFromFITConstPath
        {
            get
            {
                string path = @"Extensions\HandleImages\XmlsFromFIT";
                // Same create-on-read behaviour as DumpedImagesConstPath.
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string BinsFromFITConstPath
        {
            get
            {
                // Same create-on-read behaviour as DumpedImagesConstPath.
                string path = @"Extensions\HandleImages\BinsFromFIT";
                Directory.CreateDirectory(path);
                return path;
            }
        }
        
        public static  bool EnableAutomationConfigurationFromGUI
        {
            get {  
                       bool val;
                       var isSucceeded = bool.TryParse(ConfigurationManager.AppSettings["EnableAutomationConfigurationFromGUI"], out val);
                       return isSucceeded ? val : false;
                }
        }
        #endregion AppSettings

        #endregion ConfigSection
    }
}
