/*
 * Reads the directory and the file version of the process's entry assembly from that assembly's
 * file location.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Utils
{
    public static class AssemblyVersionAndPath
    {
        public static string GetApplicationPath()
        {
            var appPath = System.Reflection.Assembly.GetEntryAssembly().Location;

            return Path.GetDirectoryName(appPath);
        }

        public static string GetVersion()
        {
            var appPath = System.Reflection.Assembly.GetEntryAssembly().Location;

            // FileVersion comes from the file's version resource and can be null when the file has
            // none.
            return FileVersionInfo.GetVersionInfo(appPath).FileVersion;
        }

    }
}
