/*
 * Gathers and changes operating system state for a WCF service: it sets the clock and time zone,
 * reads OS, driver and embedded-controller firmware details through WMI into OSInfo records or
 * strings, creates and reads text files under the application base directory, and reports on the
 * SysScope tool. Each method opens its own WMI searcher or helper and shares no state beyond the
 * static logger, so calls can come in any order. The WMI readers return "N/A" or null when data is
 * missing and log errors instead of throwing, while the time, file and SysScope methods let
 * failures reach the caller.
 */
using log4net;
using System;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Utils.Wmi;
using static System.Convert;

namespace Utils.OSUtilities
{
    /// <summary>
    /// Plain string record filled by GetOSInfo. Each property holds the WMI value as text, or "N/A"
    /// when the instance had no value. A property stays null when the query finds no instance or
    /// fails before reaching that property. ECFWVersion comes from Win32_BIOS rather than
    /// Win32_OperatingSystem.
    /// </summary>
    public class OSInfo
    {
        public string OSEdition { get; set; }
        public string OSVersion { get; set; }
        public string BuildNumber { get; set; }
        public string BuildType { get; set; }
        public string CreationClassName { get; set; }
        public string CSCreationClassName { get; set; }
        public string FreePhysicalMemory { get; set; }
        public string LastBootUpTime { get; set; }
        public string LocalDateTime { get; set; }
        public string FreeVirtualMemory { get; set; }
        public string IsPrimary { get; set; }
        public string TotalVisibleMemorySize { get; set; }
        public string TotalVirtualMemorySize { get; set; }
        public string ServicePackMajorVersion { get; set; }
        public string ServicePackMinorVersion { get; set; }
        public string CSDVersion { get; set; }
        public string OSArchitecture { get; set; }
        public string SystemDirectory { get; set; }
        public string ECFWVersion { get; set; }
    }

    /// <summary>
    /// IncludeExceptionDetailInFaults puts exception details in the fault returned to WCF clients,
    /// so errors rethrown here reach the caller with their message.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class OSUtilities : IOSUtilities
    {
        #region Variables
        private static readonly ILog _debugLog = LogManager.GetLogger(typeof(OSUtilities));

        /// <summary>
        /// Property names of the WMI Win32_OperatingSystem class read by GetOSInfo; they must match
        /// the WMI names exactly, and some differ from the OSInfo property they fill, e.g. Caption
        /// fills OSEdition and Primary fills IsPrimary.
        /// </summary>
        private readonly string OSVERSION = "Version";
        private readonly string OSEDITION = "Caption";
        private readonly string BUILDNUMBER = "BuildNumber";
        private readonly string BUILDTYPE = "BuildType";
        private readonly string CREATIONCLASSNAME = "CreationClassName";
        private readonly string CSCREATIONCLASSNAME = "CSCreationClassName";
        private readonly string FREEPHYSICALMEMORY = "FreePhysicalMemory";
        private readonly string LASTBOOTUPTIME = "LastBootUpTime";
        private readonly string LOCALDATETIME = "LocalDateTime";
        private readonly string FREEVIRTUALMEMORY = "FreeVirtualMemory";
        private readonly string OSARCHITECTURE = "OSArchitecture";
        private readonly string PRIMARY = "Primary";
        private readonly string TOTALVISIBLEMEMORYSIZE = "TotalVisibleMemorySize";
        private readonly string TOTALVIRTUALMEMORYSIZE = "TotalVirtualMemorySize";
        private readonly string SERVICEPACKMAJORVERSION = "ServicePackMajorVersion";
        private readonly string SERVICEPACKMINORVERSION = "ServicePackMinorVersion";
        private readonly string CSDVERSION = "CSDVersion";
        private readonly string SYSTEMDIRECTORY = "SystemDirectory";

        #endregion
        #region DLL Import to set the SUT time

        //https://support.microsoft.com/en-us/help/973939/error-message-when-you-try-to-change-the-system-time-in-windows-7-or-in 
        //callback to import SetSystemTime api
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetSystemTime(ref SYSTEMTIME st);

        /// <summary>
        /// Milliseconds since boot as a 64-bit count, used by LastBootTime.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern ulong GetTickCount64();

        //structure of system time
        public struct SYSTEMTIME
        {
            /// <summary>
            /// Field order and the 16-bit type follow the native SYSTEMTIME layout, which is
            /// marshalled by position, so fields must not be reordered or retyped.
            /// </summary>
            public short Year;
            public short Month;
            public short DayOfWeek;
            public short Day;
            public short Hour;
            public short Minute;
            public short Second;
            public short Milliseconds;
        }

        #endregion

        /// <summary>
        /// set the agent time to console time
        /// </summary>
        public void SetLocalAgentTime(string timeZoneId, DateTime consoleDateTime)
        {
            // Sets the clock first, then the zone: the console time goes to SetSystemTime as UTC,
            // and tzutil then selects the zone named by timeZoneId. A failing SetSystemTime throws
            // before the zone is touched.
            try
            {
                // ToUniversalTime treats an Unspecified Kind as local time and leaves a Utc value
                // unchanged, so the caller's Kind decides which instant is set.
                DateTime consoleDateTimeUTC = consoleDateTime.ToUniversalTime();

                // DayOfWeek is left at zero; only the date and time-of-day parts are copied, each
                // of which fits in a short.
                SYSTEMTIME systemTime = new SYSTEMTIME();
                systemTime.Year = (short)consoleDateTimeUTC.Year;
                systemTime.Month = (short)consoleDateTimeUTC.Month;
                systemTime.Day = (short)consoleDateTimeUTC.Day;
                systemTime.Hour = (short)consoleDateTimeUTC.Hour;
                systemTime.Minute = (short)consoleDateTimeUTC.Minute;
                systemTime.Second = (short)consoleDateTimeUTC.Second;
                systemTime.Milliseconds = (short)consoleDateTimeUTC.Millisecond;
                _debugLog.DebugFormat("Adjusting the SUT OS timezone based on console time {0}", consoleDateTime);
                // A failure, for example for lack of privilege, is thrown with the system's error.
                if (!SetSystemTime(ref systemTime)) // this should set the time based on the time of the console (UTC)                  
                    throw new System.ComponentModel.Win32Exception();
                _debugLog.DebugFormat("Done");

                // this will adjust the timezone (AUTOMATCH)
                using (CMD cmd = new CMD())
                {
                    string commandLine = "tzutil.exe";
                    // Quotes are stripped so the id stays one quoted argument; e.g. Pacific
                    // Standard Time gives /s "Pacific Standard Time", and a null id gives /s "".
                    string args = string.Format("/s \"{0}\"", timeZoneId?.Replace("\"", string.Empty));
                    string workingFolder = @"C:\Windows\system32";

                    _debugLog.DebugFormat("Adjusting the SUT OS timezone based on console time zone");
                    _debugLog.DebugFormat("Using command {0} with args {1} ", commandLine, args);

                    // The result is only logged and the output and error text are dropped, so a
                    // failed tzutil run does not throw.
                    bool cmdResult = cmd.RunCommandLine(workingFolder, commandLine, args, null, out string output, out string error);
                    _debugLog.DebugFormat("done , command result is {0}", cmdResult);
                }
            }
            catch (Exception e)
            {
                // Errors are logged only when debug is enabled, and go on to the caller.
                if (_debugLog.IsDebugEnabled)
                    _debugLog.Error("--> Set Local Agent Time same as Console: {0}", e);
                // A bare throw keeps the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Get WLAN driver version installed on the system under test
        /// </summary>
        /// <returns>WLAN drivers version as string</returns>
        public Version GetWLANDriverVersion()
        {
            _debugLog.DebugFormat("Started GetWLANDriverVersion()");
            string wlanDriverName = "netw";// Desired WLAN driver name
            Version retVersion = null;
            
            try
            {
                using (var WmiSearcher = new ManagementObjectSearcher($"SELECT PathName FROM Win32_SystemDriver where name like \"{wlanDriverName}%\""))
                {
                    foreach (var driver in WmiSearcher.Get())
                    {
                        string driverPath = ((ManagementObject)driver)["PathName"]?.ToString();
                        // Drivers without a PathName are skipped.
                        if (driverPath != null)
                        {
                            _debugLog.DebugFormat("path:{0}", driverPath);
                            WMIInfoSearcher _searcher = new WMIInfoSearcher();
                            string fileVersion = FileSystemUtils.GetFileVersion(driverPath);
                            _debugLog.DebugFormat("fileVersion:{0}", fileVersion);
                            // The Version constructor throws on text that is not two to four
                            // numeric parts; that ends the whole loop in the catch below.
                            Version currentFileVersion = new Version(fileVersion);
                            // Comparison is numeric per part, so 10.0 ranks above 9.9.
                            if (retVersion == null || retVersion < currentFileVersion)
                            {
                                _debugLog.DebugFormat("currentFileVersion:{0}", currentFileVersion);
                                retVersion = currentFileVersion;
                                _debugLog.DebugFormat("lastGreaterVersion:{0}", retVersion);
                            }
                        }
                    }
                }
            }
            catch(Exception e) 
            {
                // Errors are logged and swallowed; any version kept before the failure is still
                // returned.
                _debugLog.Error("GetWLANDriverVersion fail", e);
         
            }

            _debugLog.DebugFormat("Finished GetWLANDriverVersion()");
            return retVersion;
        }
        /// <summary>
        /// Queries WMI on every read; nothing is cached.
        /// </summary>
        public string ECFWVersion
        {
            get
            {
                return GetECFWVersion();
            }
        }

        private string GetECFWVersion()
        {
            // Reads the embedded controller's major and minor version from Win32_BIOS; with
            // several instances the last one wins. A 0.0 pair counts as no version and gives N/A,
            // while 1 and 12 give "1.12". Any failure, including a property that cannot be unboxed
            // to byte, also yields N/A.
            string wmiOutput = string.Empty;
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_BIOS"))
                {
                    ManagementObjectCollection collection = searcher.Get();
                    byte BIOS_MAJOR_VERSION = 0;
                    byte BIOS_MINOR_VERSION = 0;
                    foreach (ManagementObject obj in collection)
                    {
                        BIOS_MAJOR_VERSION = (byte)obj["EmbeddedControllerMajorVersion"];
                        BIOS_MINOR_VERSION = (byte)obj["EmbeddedControllerMinorVersion"];
                    }
                    if (BIOS_MAJOR_VERSION == 0 && BIOS_MINOR_VERSION == 0)
                    {
                        wmiOutput = "N/A";
                    }
                    else
                    {
                        wmiOutput = string.Format("{0}.{1}", BIOS_MAJOR_VERSION, BIOS_MINOR_VERSION);
                    }
                }
            }
            catch (Exception ex)
            {
                if (_debugLog.IsErrorEnabled)
                {
                    _debugLog.ErrorFormat("Error: {0}, {1}", ex.Message, ex.Source);
                    if (_debugLog.IsDebugEnabled)
                        _debugLog.DebugFormat("StackTrace: {0}", ex.StackTrace);
                }
                wmiOutput = "N/A";
            }

            return wmiOutput;
        }

        /// <summary>
        /// Returns OS information 
        /// </summary>
        /// <returns></returns>
        public OSInfo GetOSInfo()
        {
            // Copies each listed Win32_OperatingSystem property into the record as text, turning
            // null values into N/A; with several instances the last one wins. Values are not
            // parsed, so dates and memory figures stay in the form WMI returns.
            OSInfo info = new OSInfo();
            try
            {
                using (ManagementObjectSearcher OSrecord = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_OperatingSystem"))
                {
                    foreach (ManagementObject obj in OSrecord.Get())
                    {
                        info.OSEdition = obj[OSEDITION] != null ? Convert.ToString(obj[OSEDITION]) : "N/A";
                        info.OSVersion = obj[OSVERSION] != null ? Convert.ToString(obj[OSVERSION]) : "N/A";
                        info.BuildNumber = obj[BUILDNUMBER] != null ? Convert.ToString(obj[BUILDNUMBER]) : "N/A";
                        info.BuildType = obj[BUILDTYPE] != null ? Convert.ToString(obj[BUILDTYPE]) : "N/A";
                        info.CreationClassName = obj[CREATIONCLASSNAME] != null ? Convert.ToString(obj[CREATIONCLASSNAME]) : "N/A";
                        info.CSCreationClassName = obj[CSCREATIONCLASSNAME] != null ? Convert.ToString(obj[CSCREATIONCLASSNAME]) : "N/A";
                        info.CSDVersion = obj[CSDVERSION] != null ? Convert.ToString(obj[CSDVERSION]) : "N/A";
                        info.FreePhysicalMemory = obj[FREEPHYSICALMEMORY] != null ? Convert.ToString(obj[FREEPHYSICALMEMORY]) : "N/A";
                        info.FreeVirtualMemory = obj[FREEVIRTUALMEMORY] != null ? Convert.ToString(obj[FREEVIRTUALMEMORY]) : "N/A";
                        info.IsPrimary = obj[PRIMARY] != null ? Convert.ToString(obj[PRIMARY]) : "N/A";
                        info.LastBootUpTime = obj[LASTBOOTUPTIME] != null ? Convert.ToString(obj[LASTBOOTUPTIME]) : "N/A";
                        info.LocalDateTime = obj[LOCALDATETIME] != null ? Convert.ToString(obj[LOCALDATETIME]) : "N/A";
                        info.OSArchitecture = obj[OSARCHITECTURE] != null ? Convert.ToString(obj[OSARCHITECTURE]) : "N/A";
                        info.ServicePackMajorVersion = obj[SERVICEPACKMAJORVERSION] != null ? Convert.ToString(obj[SERVICEPACKMAJORVERSION]) : "N/A";
                        info.ServicePackMinorVersion = obj[SERVICEPACKMINORVERSION] != null ? Convert.ToString(obj[SERVICEPACKMINORVERSION]) : "N/A";
                        info.TotalVisibleMemorySize = obj[TOTALVISIBLEMEMORYSIZE] != null ? Convert.ToString(obj[TOTALVISIBLEMEMORYSIZE]) : "N/A";
                        info.TotalVirtualMemorySize = obj[TOTALVIRTUALMEMORYSIZE] != null ? Convert.ToString(obj[TOTALVIRTUALMEMORYSIZE]) : "N/A";
                        info.SystemDirectory = obj[SYSTEMDIRECTORY] != null ? Convert.ToString(obj[SYSTEMDIRECTORY]) : "N/A";
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and the partly filled record is still returned.
                if (_debugLog.IsErrorEnabled)
                {
                    _debugLog.ErrorFormat("Error: {0}, {1}", ex.Message, ex.Source);
                    if (_debugLog.IsDebugEnabled)
                        _debugLog.DebugFormat("StackTrace: {0}", ex.StackTrace);
                }
            }

            // Runs even when the OS query failed, so ECFWVersion is always set.
            info.ECFWVersion = GetECFWVersion();
            return info;
        }

        /// <summary>
        /// This method will create a txt file inside the working directory, and return its path, and open it. 
        /// </summary>
        public string CreateAndOpenTXTFile()
        {
            // Each timestamp gives a new name; if that name already exists, FileMode.Append below
            // keeps its content instead of truncating it.
            string fileName = DateTimeUtils.GetTimestamp() + ".txt";
            // get the current working directory and combines it with the created filename
            var filepath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
            // this will get the full filepath to make sure it wont fail due to service context
            var fullpath = System.IO.Path.GetFullPath(filepath);
            // with the file's fullpath we can now create the file in the context and open it with notepad
            using (FileStream sw = new FileStream(fullpath, FileMode.Append, FileAccess.Write)) { sw.Close(); }

            // Notepad is started without waiting for it to exit, so the path is returned while the
            // file may still be open for editing.
            System.Diagnostics.Process.Start("notepad.exe", fullpath);

            // The returned path lies under the base directory, so ReadAndCloseTXTFile accepts it.
            return fullpath;
        }

        /// <summary>
        /// This method reads the txt file given as path parameter and return it as a string and closes it afterwards
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string ReadAndCloseTXTFile(string path)
        {
            // The trailing separator makes the prefix check below match whole folder names: with
            // base C:\app\, a resolved C:\app2\x.txt does not pass.
            string baseDirectory = System.IO.Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            if (!baseDirectory.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                baseDirectory += System.IO.Path.DirectorySeparatorChar;

            // Relative paths resolve against the base, and Path.Combine keeps a rooted path as
            // given. GetFullPath then removes .. segments, so ..\x.txt from C:\app\ becomes
            // C:\x.txt and is rejected.
            string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDirectory, path));
            if (!fullPath.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException(string.Format("The file {0} is outside the working directory.", path));

            return File.ReadAllText(fullPath);
        }
        #region SysScope Tool
        /// <summary>
        /// This method will return "Available" if the Sys Scope tool is available and running on the remote SUT, otherwise "Not Available".
        /// </summary>
        public string CheckSysScopeAvailablity()
        {
            // Each call builds a new SysScope, and IsAvailable alone picks one of the two fixed
            // answers.
            SysScope _sysscope = new SysScope();

            if (!_sysscope.IsAvailable)
            {
                return "Not Available";
            }

            return "Available";
        }

        /// <summary>
        /// Get the output from Sys Scope tool (There is another API in SysScope class that can return the output
        /// as both strings and files. This method will return only the strings and nothing else.
        /// </summary>
        public string GetSysScopeInfo()
        {
            // Throws when the tool is unavailable or GetInfo reports false; the version text from
            // GetInfo is discarded and only the info text is returned.
            SysScope _sysscope = new SysScope();
            if (!_sysscope.IsAvailable)
                throw new Exception(String.Format("System scope tool is either not installed or not running on the SUT."));

            string sysScopeInfo;
            string versionInfo;
            var res = _sysscope.GetInfo(out sysScopeInfo, out versionInfo);
            _debugLog.Info(string.Format($"res returned from _sysscope.GetInfo() : {res} "));
            if (!res)
                throw new Exception(String.Format("System Scope tool Failed to run."));

            return sysScopeInfo;
        }

        /// <summary>
        /// Returns the last boot time.
        /// </summary>
        public DateTime LastBootTime
        {
            // Derived from the milliseconds elapsed since boot rather than from the WMI
            // LastBootUpTime value: on Windows GetTickCount64, as Environment.TickCount turns
            // negative after 24.9 days.
            get { return DateTime.Now.AddMilliseconds(Environment.OSVersion.Platform == PlatformID.Win32NT ? -(double)GetTickCount64() : -Environment.TickCount); }
        }

        #endregion
    }
}
