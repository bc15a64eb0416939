using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;

namespace Utils
{
    public static class InstallerHelper
    {
        /// <summary>
        /// Runs the uninstaller silently only if it exists at this fixed path, and waits at most 60
        /// seconds. The process is not ended if it is still running after that.
        /// </summary>
        public static void UnInstallFlowManager()
        {
            try
            {
                var uninstallAwsPath = @"C:\Program Files\Intel\AWS\unins000.exe";
                if (File.Exists(uninstallAwsPath))
                {
                    using (var proc = Process.Start(uninstallAwsPath, "/VERYSILENT /SUPPRESSMSGBOXES"))
                    {
                        proc.WaitForExit(60 * 1000);
                    }
                } 
            }
            catch (Exception ex)
            {
                // Any failure is shown in a top-most message box instead of being thrown.
                TopMostMessageBox.Show("Error while removing Intel AWS :\n " + ex);
            }
        }

        /// <summary>
        /// install xSOA driver 
        /// </summary>
        /// <param name="dirPath"></param>
        public static void InstallxSOa(string dirPath)
        {
            string infFullPath = string.Empty;
            string devconFullPath = string.Empty;
            string silence = "/quiet";
            string hardWareID = @"Root\ioaccess";
            string cmd = "install";
            /// <summary>
            /// Usage: DEVCON  [-r] COMMAND [ARGUMENTS]
            ///   (-r will reboot automatically if needed; otherwise return 1 if reboot needed)
            ///
            /// COMMANDS:
            ///   status HardwareID(s)...
            ///
            ///   stack HardwareID(s)...    (Windows XP and later)
            ///
            ///   liststack Class GUID...   (Windows XP and later)
            ///
            ///   enable HardwareID(s)...
            ///
            ///   disable HardwareID(s)...
            /// 
            ///   resume HardwareID(s)...
            /// 
            ///   suspend HardwareID(s)...
            /// 
            ///   restart HardwareID(s)...   (Windows XP and later)
            ///
            ///   reboot
            ///
            ///   update InfFile HardwareID(s)...
            ///
            ///   install InfFile HardwareID...
            ///
            ///   remove HardwareID(s)...
            ///
            ///   rescan
            ///
            ///   drivernodes HardwareID(s)...  (Windows XP and later)
            /// 
            ///   hwids HardwareID(s)...
            ///
            ///   driverfiles HardwareID(s)...
            /// 
            ///   classfilter setup|add|remove|force|skip ClassGuid(s)...  (Windows NT 4.0 and later)
            /// 
            ///   classes
            /// 
            ///   classfilters
            ///  
            ///   listclass [Filter*] [-resultsfile  "filename"]  (Windows XP and later)
            /// 
            ///   findall Filter* [-resultsfile  "filename"]   (Windows XP and later)
            /// 
            ///   find [-r] [-c Class] [-m Class] [-i vid:pid]  [-s 0xbase-0xEnd]
            /// 
            ///   wait [-r] [-c Class] [-m Class] [-i vid:pid]  [-s 0xbase-0xEnd] [-t Timeout_Secs]
            /// </summary>
            string exe_params = string.Empty;

            // The bitness of the OS, not of this process, chooses the folder, so a 32-bit process
            // on 64-bit Windows still uses x64.
            if (Environment.Is64BitOperatingSystem)
            {
                 infFullPath = Path.Combine(dirPath, "x64", "ioaccess.inf");
                 devconFullPath = Path.Combine(dirPath, "x64","Devcon.exe"); 
            }
            else
            {
                 infFullPath = Path.Combine(dirPath, "x86", "ioaccess.inf");
                 devconFullPath = Path.Combine(dirPath, "x86", "Devcon.exe"); 
            }
            // If either file is missing, nothing runs and no error is shown.
            if (File.Exists(infFullPath) && File.Exists(devconFullPath))
            {
                // Builds, e.g., install "D:\pkg\x64\ioaccess.inf" Root\ioaccess /quiet.
                exe_params = $"{cmd} \"{infFullPath}\" {hardWareID} {silence}";

                RunMSI(devconFullPath, exe_params);

            }
        }

        /// <summary>
        /// run msi installers at EAM installtion stage
        /// </summary>
        /// <param name="batFile"></param>
        public static void RunMSI(string batFile, string args = "")
        {
            // Waits for the installer with no timeout, so the caller blocks until it exits.
            try
            {
                System.Diagnostics.ProcessStartInfo start = new ProcessStartInfo();
                start.WindowStyle = ProcessWindowStyle.Hidden;
                start.CreateNoWindow = true;
                // The working directory is the executable's own folder, so relative paths used by
                // the installer resolve there.
                start.WorkingDirectory = new FileInfo(batFile).Directory.FullName;
                start.FileName = batFile;
                start.Arguments = args;

                Process p = Process.Start(start);
                p.WaitForExit();
                
            }
            catch (Exception ex)
            {
                // Every caller gets this driver-install wording, whatever was being run.
                TopMostMessageBox.Show("Error during installing xSOa driver: " + ex.Message);
            }

        }

    }
}
