using System;
using System.Diagnostics;
using System.IO;
using log4net;
using Microsoft.Win32;
using System.IO.Compression;

namespace Utils
{
    public class PIT
    {
        private static readonly ILog _debugLog = LogManager.GetLogger(typeof(PIT)); // Add into Log file
        //Registries
        public const string PIT_8X_PATH = @"Extensions\Bin\PIT";
        public const string PIT_8X_TOOL_NAME = "pit.exe";
        private string PITPath = "";
        private string PITToolName = "";
        private const string PIT_START_ROOT = @"HKEY_LOCAL_MACHINE\SOFTWARE\Intel Corporation\Platform Information Tool";
        private const string PIT_START_ROOT64 = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Intel Corporation\Platform"+
            @" Information Tool";
        private const string KEY = "PIT_Path";

        /// <summary>
        /// Reads both registry views; a value in the Wow6432Node key overrides the native one, and
        /// lookup errors are ignored unless both come back empty.
        /// </summary>
        private string GetPITPath()
        {
            bool error1 = false;
            bool error2 = false;
            string PITFolder1 = "";
            string PITFolder2 = "";
            try
            {
                PITFolder1 = RegistryUtils.FindRegistryKeyValue(PIT_START_ROOT, KEY);
            }
            catch (Exception)
            {
                error1 = true;
            }
            try
            {
                PITFolder2 = RegistryUtils.FindRegistryKeyValue(PIT_START_ROOT64, KEY);
            }
            catch (Exception)
            {
                error2 = true;
            }

            if (!string.IsNullOrEmpty(PITFolder1) && !error1)
            {
                PITPath = PITFolder1;
            }
            if (!string.IsNullOrEmpty(PITFolder2) && !error2)
            {
                PITPath = PITFolder2;
            }
            if (string.IsNullOrEmpty(PITPath))
            {
                throw new Exception("Failed to find PIT installation path, PIT might be corrupted or the tool is not installed");
            }
            return PITPath;
        }

        public PIT()
        {
            PITToolName = PIT_8X_TOOL_NAME;

            // Also caches PITPath, which GetPitInfo relies on.
            string completePitInstallationPath = GetPITPath() + @"\" + PITToolName;
            if (!System.IO.File.Exists(completePitInstallationPath))
            {
                throw new Exception(string.Format("PIT tool can not be found in the expected path: {0}", completePitInstallationPath));
            }
        }

        public string GetPitVersion()
        {
            try
            {
                return FileVersionInfo.GetVersionInfo(GetPITPath() + @"\" + PITToolName).ProductVersion;
            }
            catch (Exception)
            {
                // Any failure, including a missing install path, is rethrown as one generic
                // message.
                throw new Exception("Failed to find PIT version, PIT might be corupted or not installed");
            }
        }

        public int GetPitInfo(out string stdOut, out string stdErr)
        {
            string args = " -cli";
            CMDUtility utility = new CMDUtility();
            // 120000 ms is a two-minute limit; a timeout throws from CMDUtility rather than
            // returning.
            bool taskOutCode = utility.RunCommandLine(PITPath, PITToolName, args, 120000, out stdOut, out stdErr);
            if (_debugLog.IsDebugEnabled || taskOutCode == false)
                  {
                      _debugLog.Debug("PIT exitCode:" + utility.ExitCode.ToString()+"\nPIT run errors: "+ stdErr);
                  }
            // Returns the exit code, not the run result; Int32.MinValue means no code was
            // captured.
            return utility.ExitCode;
        }
    }


}
