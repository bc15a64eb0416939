/*
 * Setup helpers that report failure by returning false instead of throwing. EnsureDriverExists
 * copies a driver file that matches the OS bitness from the application's Extensions\Drivers
 * folder into the system drivers folder when it is missing. CreateReportDirectories creates a
 * directory or, if it is a reparse point, deletes it and recreates it empty through
 * DirectoryManager.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using log4net;

namespace Utils
{
    public static class General
    {
        static readonly ILog _debugLog = log4net.LogManager.GetLogger(typeof(General));

        public static bool EnsureDriverExists(out string errorMessage)
        {
            errorMessage = string.Empty;
            try
            {
                const string x86NalWin = "iqvw32.sys";
                const string x64NalWin = "iqvw64e.sys";
                // The system drivers folder is built from the windir environment variable.
                string sysPath = Path.Combine(Environment.GetEnvironmentVariable("windir"), "System32\\Drivers");
                // The source folder sits next to the entry assembly, not under the current working
                // directory.
                string nalWinSrcDir = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Extensions\\Drivers");
                // The choice follows the operating system's bitness, not the bitness of the
                // running process.
                string sysDll = Environment.Is64BitOperatingSystem ? x64NalWin : x86NalWin;

                var sourceFile = Path.Combine(nalWinSrcDir, sysDll);
                var targetFile = Path.Combine(sysPath, sysDll);

                // An existing target counts as success without its contents being compared.
                if (File.Exists(targetFile))
                {
                    if (_debugLog.IsDebugEnabled) _debugLog.Debug("NALWIN file already exists.");
                    return true;
                }

                //If the driver can't be found in %windir%\System32\Drivers we should try to copy it from the local path defined above
                if (_debugLog.IsDebugEnabled) _debugLog.Debug("Trying to copy NALWIN file to: " + targetFile);
                // Overwrite is true, although this line is reached only when the target was absent
                // at the earlier check.
                File.Copy(sourceFile, targetFile, true);
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    File.SetAccessControl(targetFile, new FileSecurity(targetFile, AccessControlSections.Access));

                var fileExists = File.Exists(targetFile);

                if (!fileExists)
                {
                    if (_debugLog.IsDebugEnabled) _debugLog.Debug("Failed, Copy NALWIN file is failed.");
                    return false;
                }
                else //file is exists
                {
                    if (_debugLog.IsDebugEnabled) _debugLog.Debug("Passed, Copy NALWIN file is Passed.");
                }
            }
            catch (Exception ex)
            {
                // Every exception, including access-denied errors, becomes false with the full
                // exception text in errorMessage. On success errorMessage stays empty.
                errorMessage = ex.ToString();
                if (_debugLog.IsDebugEnabled) _debugLog.Debug("Unhandled exception occurred: " + errorMessage);
                return false;
            }
            return true;
        }

        public static bool CreateReportDirectories(string dir)
        {
            try
            {
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                else
                {
                    // An existing directory that is a reparse point is deleted recursively and
                    // recreated empty; an ordinary existing directory is left untouched.
                    if (DirectoryManager.CheckSymlink(dir))
                    { 
                        DirectoryManager.HandleSymlink(dir);
                    }
                }
            }
            catch (Exception ex)
            {
                _debugLog.Error(ex);
                // Besides logging, the failure is shown to the user through UserDialogManager
                // before false is returned.
                UserDialogManager.Me.NotifyOpenUserDialog(UserDialogTypes.Error, "Unable to Create Directory: " + dir);
                return false;
            }
            return true;
        }
    }
}
