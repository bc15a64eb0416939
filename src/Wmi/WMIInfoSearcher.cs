/*
 * Implements the IWmi lookups with ManagementObjectSearcher, returning the first matching value as
 * a string or an empty string when nothing matches. It also reads version resources from files on
 * disk. Only GetFieldFromWMIQuery builds its own WQL; the other methods run the query as passed
 * in.
 */
using System;
using System.IO;
using System.Management;
using System.ServiceModel;
using System.Diagnostics;
using System.Linq;


namespace Utils.Wmi
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class WMIInfoSearcher : IWmi
    {
          /// <summary>
          /// Exit code that GetFieldFromWMIQuery excludes from matches.
          /// </summary>
          private const string LAST_BOOT_ENABLED_CODE = "1077";
        /// <summary>
        /// Prefers ProductVersion over FileVersion; a missing file, or a file with neither, gives
        /// an empty string.
        /// </summary>
        public string FindVersionByFilePath(string fullPath)
        {
            if (File.Exists(fullPath))
            {
                FileVersionInfo fvInfo = FileVersionInfo.GetVersionInfo(fullPath);

                if (!string.IsNullOrEmpty(fvInfo.ProductVersion))
                {
                    return fvInfo.ProductVersion;
                }
                else if (!string.IsNullOrEmpty(fvInfo.FileVersion))
                {
                    return fvInfo.FileVersion;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns on the first object whose field is non-null, so later results are not read; the
        /// searcher is disposed on either path.
        /// </summary>
        public string GetWMIFreeQuery(string scope, string fullQueryString, string fieldNameToReterive)
        {
            using (var searcher = new ManagementObjectSearcher(scope, fullQueryString))
            {
                foreach (ManagementObject item in searcher.Get())
                {
                    if (item[fieldNameToReterive] != null)
                    {
                        return item[fieldNameToReterive].ToString();
                    }
                }
                return string.Empty;
            }
        }

        public string GetFieldFromWMIQuery(string scope, string queryClassName, string searchCratiria, string expectedSearchCratiria, string fieldNameToReterive)
        {
            // Example: class query "SELECT * FROM Win32_SystemDriver", column name and value MEI
            // give SELECT * FROM Win32_SystemDriver where (name like "%MEI%" and exitcode<>1077),
            // and the first non-null field of the results is returned.
            string query = string.Format("{0} where ({1} like \"%{2}%\" and exitcode<>{3}) ", queryClassName, searchCratiria, EscapeWqlValue(expectedSearchCratiria), LAST_BOOT_ENABLED_CODE);
            return GetWMIFreeQuery(scope, query, fieldNameToReterive);

        }

        private static string EscapeWqlValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            // Backslashes are doubled before quotes are escaped, so the backslashes added for
            // quotes are not doubled again; % and _ stay as LIKE wildcards.
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }


        public string GetFieldFromWMIObjectCollection(string scope, string queryClassName, string searchCratiria, string expectedSearchCratiria, string fieldNameToReterive)
        {
            using (var searcher = new ManagementObjectSearcher(scope, queryClassName))
            {
                foreach (ManagementObject item in searcher.Get())
                {
                    // Matching is an ordinal, case-sensitive substring test on the property's
                    // text, done in memory over every object the query returns.
                    if (item[searchCratiria] != null && item[searchCratiria].ToString().Contains(expectedSearchCratiria))
                    {
                        return item[fieldNameToReterive].ToString();
                    }
                }
            }
            return string.Empty;
        }
    }


}
