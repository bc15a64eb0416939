using System;
using System.IO;
using PetsPowerDataStructure;

namespace Utils.MeInfo
{
    public static class MeInfoUtils
    {
        private const string STR_MEInfoWinexe = "MEInfoWin.exe";
        private const string STR_MEInfoWin64exe = "MEInfoWin64.exe";
        private const string STR_Win64 = "win64";
        private const string STR_Win32 = "win32";
        private const string STR_1_5Mb = "1_5Mb";
        private const string STR_5Mb = "5Mb";

        /// <summary>
        /// The colon is stripped from the field name, e.g. "FW Version:" becomes "FW Version"; any
        /// failure returns an empty string.
        /// </summary>
        public static string GetMeInfoField(string fieldName, string meInfoFullPath, bool osBits64)
        {
            try
            {
                string args = string.Format(@"-feat ""{0}""", fieldName.Replace(":", ""));
                return runMeInfoExecutable(meInfoFullPath, args, osBits64);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Timeout is in milliseconds, 3 seconds by default; failure, a negative exit code or an
        /// unsupported-platform message all return an empty string.
        /// </summary>
        public static string runMeInfoExecutable(string path, string args, bool osBits64, int timeout = 3000)
        {
            CMDUtility utility = new CMDUtility();
            string meInfoname = string.Empty;
            if (osBits64)
            {
                meInfoname = STR_MEInfoWin64exe;
            }
            else
            {
                meInfoname = STR_MEInfoWinexe;
            }

            string stdOut = "";
            string stdErr = "";

            bool taskOutCode = utility.RunCommandLine(path, meInfoname, args, timeout, out stdOut, out stdErr);

            if (utility.ExitCode < 0 || !taskOutCode)
            {
                return "";
            }

            if ((stdOut + stdErr).Contains("Unknown or unsupported hardware platform"))
            {
                return "";
            }

            // Stdout and stderr are joined, so callers search both streams together.
            return stdOut + stdErr;

        }

        /// <summary>
        /// Builds the tool folder from the firmware version; e.g. 11.8 on 64-bit 5Mb gives
        /// MEInfo\11.8.x\5Mb\win64 and 7.0 gives MEInfo\7.x\win32.
        /// </summary>
        public static string getMeInfoFullPath(Version fwVersion, bool osBits64, PlatformSize platformSize)
        {
            string meInfoFullPath = string.Empty;
            string meInfoBasePath = AppDomain.CurrentDomain.BaseDirectory + @"Extensions\Bin\MEInfo\";

            // Below major 8 only the 32-bit folder is used, whatever the OS.
            if (fwVersion.Major < 8)
            {
                osBits64 = false;
            }

            string firstFolder = fwVersion.Major.ToString() + (fwVersion.Minor != 0 ? string.Format(@"." + @"{0}.x", fwVersion.Minor) : @".x");
            string bitSpecificFolder = osBits64 ? STR_Win64 : STR_Win32;

            if (fwVersion.Major < 8)
            {
                meInfoFullPath = Path.Combine(meInfoBasePath, firstFolder, bitSpecificFolder);
            }
            else
            {
                string platformSizeFolder = string.Empty;
                switch (platformSize)
                {
                    case PlatformSize.Size5Mb:
                    // Sba uses the same folder as 5Mb.
                    case PlatformSize.Sba:
                        platformSizeFolder = STR_5Mb;
                        break;
                    case PlatformSize.Size1_5Mb:
                        platformSizeFolder = STR_1_5Mb;
                        break;
                    default:
                        throw new Exception("Invalid Platform size. " + platformSize.ToString());
                }

                meInfoFullPath = Path.Combine(meInfoBasePath, firstFolder, platformSizeFolder, bitSpecificFolder);
            }

            return meInfoFullPath;
        }
    }
}
