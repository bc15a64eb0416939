using System;
using System.Linq;
using System.ServiceModel;
using log4net;
using Microsoft.Win32;

namespace Utils.RegistryHandler
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class RegistryHandler : IRegistry
    {
        private static readonly ILog _debugLog = LogManager.GetLogger(typeof(RegistryHandler));

        /// <summary>
        /// This method gets a value from the system registry.
        /// </summary>
        /// <param name="entryPath">The requested entry in the registry</param>
        /// <param name="stringKey">The value containd in the requested value</param>
        /// <param name="errorMessage">The output error if something went wrong</param>
        /// <returns>Returns the value from the registry</returns>
        public string GetValueFromRegistry(string entryPath, string stringKey, out string errorMessage)
        {
            _debugLog.Info("GetValueFromRegistry start");
            // Whitespace-only paths are rejected as well.
            if (string.IsNullOrWhiteSpace(entryPath))
                throw new ArgumentNullException("entryPath");

            if (entryPath.Contains("HKEY_USERS"))
                entryPath = UpdateRegistryEntryPath(entryPath);

            var value = Registry.GetValue(entryPath, stringKey, null);
            if (value != null)
            {
                _debugLog.Info("GetValueFromRegistry end : success");
                errorMessage = null;
                return value.ToString();
            }

            errorMessage = "A key with the name: " + stringKey + " does not exist under the path " + entryPath + " at registry.";
            _debugLog.ErrorFormat("GetValueFromRegistry fail , details: {0}", errorMessage);
            // An empty string is also returned for a stored empty value; only a non-null
            // errorMessage marks a missing value or key.
            return string.Empty;
        }

        private string UpdateRegistryEntryPath(string RegistryEntryPath)
        {
            string HKEY_USER = GetHKEY_USER();
            // Every occurrence is replaced, e.g. "HKEY_USERS\Software\X" becomes
            // "HKEY_USERS\<sid>\Software\X".
            return RegistryEntryPath.Replace("HKEY_USERS", "HKEY_USERS\\" + HKEY_USER);
        }

        private string GetHKEY_USER()
        {
            string[] users = Registry.Users.GetSubKeyNames();
            for (int i = 0; i < users.Length; i++)
            {
                // The first subkey in enumeration order that matches wins; with several matching
                // SIDs the result depends on that order. No match gives an empty string.
                if (users[i].Contains("S-1-5-21-") && !users[i].Contains("S-1-5-21-12") && !users[i].Contains("S-1-5-21-13"))
                {
                    return users[i];
                }
            }
            return "";
        }
        /// <summary>
        /// This method sets a value to the registry.
        /// </summary>
        /// <param name="entryPath">The requested entry in the registry</param>
        /// <param name="stringKey">The value containd in the requested value</param>
        /// <param name="destValue">The requested value which needs to replace the old one.</param>
        /// <param name="errorMessage">The output error if something went wrong</param>
        /// <returns>Indication whether the value was replaced correctly</returns>
        public bool SetValueAtRegistry(string entryPath, string stringKey, Object destValue, out string errorMessage)
        {
            return SetValueAtRegistryWithValueKind(entryPath, stringKey, destValue, string.Empty, out errorMessage);
        }
        
        public bool SetValueAtRegistryWithValueKind(string entryPath, string stringKey, Object destValue, string registryValueKind, out string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(entryPath))
                throw new ArgumentNullException("entryPath");
            if (entryPath.Contains("HKEY_USERS"))
                entryPath = UpdateRegistryEntryPath(entryPath);

            // Without a kind, Registry.SetValue infers it from the runtime type of destValue.
            if (string.IsNullOrEmpty(registryValueKind))           
                Registry.SetValue(entryPath, stringKey, destValue);
            else
            {
                RegistryValueKind parsedRegistryValueKind;
                // Parsing is case-sensitive on RegistryValueKind names such as "DWord"; numeric
                // strings are accepted too.
                if (!Enum.TryParse(registryValueKind, out parsedRegistryValueKind))
                {
                    errorMessage = string.Format("Invalid registry Value Kind {0}", registryValueKind);
                    return false;
                }
                Registry.SetValue(entryPath, stringKey, destValue, parsedRegistryValueKind);
            }

            // Each hive is flushed only when its fragment appears in the path exactly as spelled
            // here; Contains is case-sensitive.
            if (entryPath.Contains("Current_User"))
            {
                Registry.CurrentUser.Flush();
            }
            if (entryPath.Contains("Local_Machine"))
            {
                Registry.LocalMachine.Flush();
            }
            if (entryPath.Contains("Users"))
            {
                Registry.Users.Flush();
            }
            if (entryPath.Contains("Current_Config"))
            {
                Registry.CurrentConfig.Flush();
            }
            if (entryPath.Contains("Classes_Root"))
            {
                Registry.ClassesRoot.Flush();
            }
            // Success means the value reads back with the same string form; errorMessage comes
            // from this read.
            return GetValueFromRegistry(entryPath, stringKey, out errorMessage) == (destValue != null ? destValue.ToString() : null);
        }

        /// <summary>
        /// This method check if registry entry exist.
        /// </summary>
        /// <param name="entryPath">The requested entry in the registry</param>
        /// <returns>Indication whether the value was replaced correctly</returns>
        public bool CheckIfEntryExistAtRegistry(string entryPath)
        {
            if (string.IsNullOrWhiteSpace(entryPath))
                throw new ArgumentNullException("entryPath");
            if (entryPath.Contains("HKEY_USERS"))
                entryPath = UpdateRegistryEntryPath(entryPath);

            //  Currently "HKEY_USERS", "HKEY_PERFORMANCE_DATA", "HKEY_CURRENT_CONFIG", "HKEY_DYN_DATA" not supported in method-CheckIfEntryExistAtRegistry
            // The path is under HKEY_LOCAL_MACHINE, with or without the hive's name, as the other methods take it.
            var subKey = Registry.LocalMachine.OpenSubKey(entryPath.Replace(@"HKEY_LOCAL_MACHINE\", string.Empty));
            if (subKey == null)
                return false;

            return true;
        }
    }
}
