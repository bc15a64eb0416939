/*
 * Finds and writes Windows registry keys under the local machine hive, mainly to switch network
 * adapter wake settings. The lookup helpers take a path that starts with a hive name, drop
 * everything up to the first backslash, and open the rest under LocalMachine. The recognized-value
 * searches scan each direct child of that key for a named value equal to a given string and return
 * full paths with the hive prefix kept. UpdateHostWOLMultiple and UpdateHostWOL pass those paths
 * to Registry.SetValue, which needs that prefix, and flush LocalMachine after writing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Utils
{
    public static class RegistryUtils
    {
        /// <summary>
        /// Reads one value from a key given as a full path; the hive part is ignored and
        /// LocalMachine is always the hive opened.
        /// </summary>
        public static string FindRegistryKeyValue(string startRoot, string stringKey)
        {
            if (startRoot == null)
                throw new ArgumentNullException("startRoot");
            // For "HKEY_LOCAL_MACHINE\SOFTWARE\App" the first backslash is at index 18, so
            // "SOFTWARE\App" is opened; a path with no backslash gives -1 + 1 = 0 and the whole
            // string is used as the subkey.
            string takeSubKey = startRoot.Substring(startRoot.IndexOf("\\") + 1);
            return (string)Microsoft.Win32.Registry.LocalMachine.OpenSubKey(takeSubKey).GetValue(stringKey);
        }

        /// <summary>
        /// Returns the unnamed (default) value of a key under CurrentUser as a string, stopping at
        /// the first empty-named value. An empty string comes back when the key cannot be opened or
        /// has no such value.
        /// </summary>
        public static string GetSubRegistryKeyValue(string stringSubKey)
        {
            var regValue = String.Empty;
            Microsoft.Win32.RegistryKey currentKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(stringSubKey);
            if (currentKey != null)
            {
                string[] names = currentKey.GetValueNames();
                foreach (string s in names)
                {
                    if (s.Length == 0)
                    {
                        regValue = currentKey.GetValue(s).ToString();
                        if (regValue != null)
                        {
                            return regValue;
                        }
                    }
                }
            }
            return regValue;
        }


        /// <summary>
        /// Lists every direct child of startRoot whose value named recognizeValueName equals
        /// recognizeValue, compared as an exact, case-sensitive string. A missing root key gives an
        /// empty array rather than an exception. Each entry is startRoot, a backslash and the child
        /// name: root R with a matching child "0007" gives "R\0007".
        /// </summary>
        public static string[] FindRegistryKeyByRecognizedValueMultiple(string startRoot, string recognizeValueName, string recognizeValue)
        {
            if (startRoot == null)
                throw new ArgumentNullException("startRoot");
            var registryKeys = new List<String>();
            string takeSubKey = startRoot.Substring(startRoot.IndexOf("\\") + 1);
            // The test is on the full path, because takeSubKey has already lost the hive name; it
            // keeps the returned paths naming the same hive that is actually searched.
            if (!(startRoot.StartsWith("HKEY_LOCAL_MACHINE")))
                throw new Exception("Not Implemented!!!,  function FindRegistryKeyByRecognizedValueMultiple supports keys that starts with \"HKEY_LOCAL_MACHINE\\...\". you should implement a switch-case in the function for other registry keys"); //switch for other hives

            var masterKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(takeSubKey);

            if (masterKey == null)
                return registryKeys.ToArray();

            string[] subkeys = masterKey.GetSubKeyNames();

            foreach (string currentSubkey in subkeys)
            {
                try
                {
                    // masterKey is reused for each child, since the root's child names are already
                    // held in subkeys. A child that throws on opening is skipped, so one
                    // unreadable key does not stop the scan.
                    masterKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(takeSubKey + @"\" + currentSubkey);
                }
                catch
                {
                    continue;
                }
                if (masterKey != null)
                {
                    string[] names = masterKey.GetValueNames();
                    foreach (string s in names)
                    {
                        if (s.Equals(recognizeValueName))
                        {
                            // A key holds only one value of a given name, so on a mismatch the
                            // inner loop ends and the next child is tried.
                            if (!masterKey.GetValue(s).ToString().Equals(recognizeValue))
                                break;
                            string fullKeyName = startRoot + "\\" + currentSubkey;
                            registryKeys.Add(fullKeyName);
                        }
                    }
                }

            }
            return registryKeys.ToArray();
        }
        /// <summary>
        /// Same scan as FindRegistryKeyByRecognizedValueMultiple, but returns the first matching
        /// child's full path; an empty string means no root key or no match.
        /// </summary>
        private static string FindRegistryKeyByRecognizedValue(string startRoot, string recognizeValueName, string recognizeValue)
        {
            if (startRoot == null)
                throw new ArgumentNullException("startRoot");
            string keyToFind = string.Empty;
            string takeSubKey = startRoot.Substring(startRoot.IndexOf("\\") + 1);
            if (!(startRoot.StartsWith("HKEY_LOCAL_MACHINE")))
                throw new Exception("Not Implemented!!!,  function FindRegistryKeyByRecognizedValue supports keys that starts with \"HKEY_LOCAL_MACHINE\\...\". you should implement a switch-case in the function for other registry keys"); //switch for other hives

            var masterKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(takeSubKey);

            if (masterKey == null)
                return "";

            string[] subkeys = masterKey.GetSubKeyNames();

            foreach (string currentSubkey in subkeys)
            {
                try
                {
                    masterKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(takeSubKey + @"\" + currentSubkey);
                }
                catch { continue; }
                if (masterKey != null)
                {
                    string[] names = masterKey.GetValueNames();
                    foreach (string s in names)
                    {
                        if (s.Equals(recognizeValueName))
                        {
                            if (!masterKey.GetValue(s).ToString().Equals(recognizeValue))
                                break;
                            keyToFind = startRoot + "\\" + currentSubkey;
                            return keyToFind;
                        }
                    }
                }

            }
            return string.Empty;
        }

        /// <summary>
        /// Writes the wake values to every adapter key whose driver description matches one of
        /// three fixed strings. mode true writes WakeOn "2" and EnablePME "1"; false writes "0" to
        /// both. Registry.SetValue stores them as string values because strings are passed.
        /// </summary>
        public static void UpdateHostWOLMultiple(bool mode)
        {
            string WakeOnRegisterKey = "";
            string PMEonRegisterKey = "";
            if (mode)
            {
                WakeOnRegisterKey = "2";
                PMEonRegisterKey = "1";
            }
            else
            {
                WakeOnRegisterKey = "0";
                PMEonRegisterKey = "0";
            }
            // Becomes true when at least one key in any group is written; if it stays false
            // nothing was changed and the method throws at the end.
            var result = false;

            string[] regNamesIntelDual = RegistryUtils.FindRegistryKeyByRecognizedValueMultiple(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002bE10318}", "DriverDesc", "Intel(R) 82578DM Gigabit Network Connection");
            string[] regNamesIntelSingle = RegistryUtils.FindRegistryKeyByRecognizedValueMultiple(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002bE10318}", "DriverDesc", "Intel(R) 82577LM Gigabit Network Connection");
            string[] regNamesIntelSoloSingle = RegistryUtils.FindRegistryKeyByRecognizedValueMultiple(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002bE10318}", "DriverDesc", "Intel(R) 82567LM Gigabit Network Connection");
            foreach (string currentRegName in regNamesIntelDual)
            {
                if (!String .IsNullOrEmpty(currentRegName))//Prevents accidental oldlap in the arrays'cell values
                {
                    Microsoft.Win32.Registry.SetValue(currentRegName, "WakeOn", WakeOnRegisterKey);
                    Microsoft.Win32.Registry.SetValue(currentRegName, "EnablePME", PMEonRegisterKey);
                    result = true;
                }
            }
            // Commits the first group's writes before the second group runs; the second and third
            // groups share the flush after the last loop.
            Microsoft.Win32.Registry.LocalMachine.Flush();
            foreach (string currentRegName in regNamesIntelSingle)
            {
                if (!String.IsNullOrEmpty(currentRegName))//Prevents accidental oldlap in the arrays'cell values
                {
                    Microsoft.Win32.Registry.SetValue(currentRegName, "WakeOn", WakeOnRegisterKey);
                    Microsoft.Win32.Registry.SetValue(currentRegName, "EnablePME", PMEonRegisterKey);
                    result = true;
                }
            }
            foreach (string currentRegName in regNamesIntelSoloSingle)//no sufficient support for "secondary backup". best effort only
            {
                if (!String.IsNullOrEmpty(currentRegName))//Prevents accidental oldlap in the arrays'cell values
                {
                    // When mode is true this group gets "6" and "1" instead; no later group reads
                    // these variables, so only this group is affected. With mode false it keeps
                    // "0" and "0".
                    if (mode==true)
                    {
                        WakeOnRegisterKey = "6";
                        PMEonRegisterKey = "1";
                    }
                    Microsoft.Win32.Registry.SetValue(currentRegName, "WakeOn", WakeOnRegisterKey);
                    Microsoft.Win32.Registry.SetValue(currentRegName, "EnablePME", PMEonRegisterKey);
                    result = true;
                }
            }
            Microsoft.Win32.Registry.LocalMachine.Flush();
          
            if (!result)
                throw new Exception(string.Format("Faild to find the needed Intel network driver: {0}, {1}", "Intel(R) 82578DM Gigabit Network Connection", "Intel(R) 82577LM Gigabit Network Connection"));

        }
        /// <summary>
        /// Writes only WakeOn ("2" for true, "0" for false), and only to the first matching key per
        /// driver description, flushing after each write. It throws only when none of the three
        /// descriptions is found.
        /// </summary>
        public static void UpdateHostWOL(bool mode)
        {
            string WakeOnRegisterKey = "";
            if (mode)
            {
                WakeOnRegisterKey = "2";
            }
            else
            {
                WakeOnRegisterKey = "0";
            }

            var regNameIntelDual = RegistryUtils.FindRegistryKeyByRecognizedValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002bE10318}", "DriverDesc", "Intel(R) 82578DM Gigabit Network Connection");
            var regNameIntelSingle = RegistryUtils.FindRegistryKeyByRecognizedValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002bE10318}", "DriverDesc", "Intel(R) 82577LM Gigabit Network Connection");
			var regNameIntelSoloSingle = RegistryUtils.FindRegistryKeyByRecognizedValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002bE10318}", "DriverDesc", "Intel(R) 82567LM Gigabit Network Connection");

			if (!string.IsNullOrEmpty(regNameIntelSingle))
				Microsoft.Win32.Registry.SetValue(regNameIntelSingle, "WakeOn", WakeOnRegisterKey);

			Microsoft.Win32.Registry.LocalMachine.Flush();

			if (!string.IsNullOrEmpty(regNameIntelDual))
				Microsoft.Win32.Registry.SetValue(regNameIntelDual, "WakeOn", WakeOnRegisterKey);

			Microsoft.Win32.Registry.LocalMachine.Flush();

			if (!string.IsNullOrEmpty(regNameIntelSoloSingle))//no sufficient support for "secondary backup". best effort only
				Microsoft.Win32.Registry.SetValue(regNameIntelSoloSingle, "WakeOn", WakeOnRegisterKey);

			Microsoft.Win32.Registry.LocalMachine.Flush();

			if (string.IsNullOrEmpty(regNameIntelDual) && string.IsNullOrEmpty(regNameIntelSingle)  && string.IsNullOrEmpty(regNameIntelSoloSingle))
                throw new Exception(string.Format("Faild to find the needed Intel network driver: {0}, {1}, {2}", "Intel(R) 82578DM Gigabit Network Connection", "Intel(R) 82577LM Gigabit Network Connection", "Intel(R) 82567LM Gigabit Network Connection"));
        }

	}
}
