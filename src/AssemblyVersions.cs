using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;


namespace Utils
{
   public class AssemblyVersions
   {
        /// <summary>
        /// Directory of the entry assembly, so it points at the host executable's folder, not at
        /// this library's folder.
        /// </summary>
        public static string GetApplicationPath()
        {
            return System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        }

        /// <summary>
        /// File version of the entry assembly, not of this library.
        /// </summary>
        public static string GetVersion()
        {
            return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;
        }

        /// <summary>
        /// The role is worked out from the entry executable's file name only; a renamed executable
        /// yields Unknown.
        /// </summary>
        public static MachineType GetMachineType()
        {
            switch (System.IO.Path.GetFileName(Assembly.GetEntryAssembly().Location))
            {
                case "IntelPlatformEnablementTestSuite.exe":
                    return MachineType.Console;
                case "PeTSLocalAgent.exe":
                    return MachineType.Sut;
                default:
                    return MachineType.Unknown;
            }
        }
    }
}	
