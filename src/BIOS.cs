/*
 * Reports the boot mode from the Windows setup log and the BIOS version from the registry.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Linq;

namespace Utils
{
    public static class BIOS
    {
        /// <summary>
        /// Returns UEFI at the first line that contains the EFI boot environment marker, and
        /// returns Legacy when no line does or the log file is absent.
        /// </summary>
        public static string BootMode()
        {
            //C:\WINDOWS\Panther
            string windir = Environment.GetFolderPath(Environment.SpecialFolder.Windows);

            string setupActiveFile = Path.Combine(windir, @"Panther\setupact.log");

            if (File.Exists(setupActiveFile))
            {
                foreach (string line in File.ReadLines(setupActiveFile))
                {
                    if (line.Contains("Detected boot environment: EFI"))
                        return "UEFI";
                }
            }


            return "Legacy";
        }

        public static string GetBiosVersion()
        {
           return (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", "BIOSVersion", null);
        }
    }
}
