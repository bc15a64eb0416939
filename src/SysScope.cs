using System;
using System.Diagnostics;
using System.IO;
using Utils.Configuration;
using Utils;
using log4net;

namespace Utils
{
    ///<summary>
    /// Intel system scope information
    /// </summary>
    /// <remarks>
    /// Wraps the usage of system scope information to facilitate its usage
    /// and troubleshooting.
    /// Examples of usage:
    /// -ME information: Is this an AMT capable SKU? what is Current ME version? The version of the latest build
    ///           in RI? The version in the Image?
    /// -Driver Info: What are the various driver versions the SUT is running? was there a recent driver installation?
    /// -BIOS info: for kickstart or other BIOS time test.  SystemScope data can answer some of common
    ///             issues that a user may encounter like wrong BIOS or Me version 
    /// For greater detail view system scope tool documentation.
    /// </remarks>
    public class SysScope
    {
        private string _installationToolPath = string.Empty;

        private readonly string _cmdToolName = "SystemScopeCmdLine.exe";

        private readonly string _systemScopeProcessName = "SystemScopeHostService";

        private static readonly ILog _debugLog = LogManager.GetLogger(typeof(SysScope));
        /// <summary>
        /// If the system scope tool throws exception then error msg parsed as message error
        /// </summary>
        public const string ToolNotInstalledErrorMsg = "System scope tool is either not installed or not running on the SUT.";

        public const string ToolFailedToRun = "System Scope tool Failed to run.";

        /// <summary>
        /// Returns the installation path of system scope tool,
        /// empty string value otherwise.
        /// </summary>
        ///<remarks>Each call looks up the running system scope service
        /// and takes the folder of its executable.
        ///</remarks>
        public string ToolPath
        {
            get
            {
                // Only the first process with this name is used. Reading MainModule of a process
                // in another session or at a higher privilege can throw.
                Process[] procArr = Process.GetProcessesByName(_systemScopeProcessName);
                if (procArr.Length > 0)
                {
                    _installationToolPath = Path.GetDirectoryName(procArr[0].MainModule.FileName);
                }
                else
                {
                    _installationToolPath = string.Empty;
                }
                _debugLog.Info(string.Format("Sysscope _toolPath : {0}", _installationToolPath));
                return _installationToolPath;
            }
        }

        /// <summary>
        /// Return true if the system scope is installed on the system
        /// The installed system scope version can be exctracted from the 
        /// calling application
        /// </summary>
        /// <seealso cref="ToolPath"/>
        public bool IsAvailable
        {
            get
            {
                // ToolPath is looked up again for each use, so this check enumerates the processes
                // twice.
                return !(string.IsNullOrEmpty(ToolPath) || !Directory.Exists(ToolPath));
            }
        }

        /// <summary>
        /// Get the system scope information in string format (xml/txt)
        /// </summary>
        /// <param name="stdOut">Standard output</param>
        /// <param name="stdErr">Error</param>
        /// <remarks>For greater detail view system scope tool documentation.</remarks>
        /// <returns>True if operation success</returns>
        public bool GetInfo(out string stdOut, out string stdErr)
        {
           
            // stdErr is set only on the early-return path or by the tool run; on every other exit
            // it holds the tool's error output.
            stdOut = string.Empty;
            if (!IsAvailable)
            {
                stdErr = "System scope is not installed";
                return false;
            }
            else 
            {
                string systemScopeLogFile = AppConfig.SystemScopeOutputFileName;
                string systemScopeLogPath ="C:\\ProgramData\\Intel Corporation\\SystemScopeTool\\Logs" ;
               
                string systemScopeLogFullPath = Path.Combine(systemScopeLogPath, AppConfig.SystemScopeOutputFileName);
                string systemScopeCmdArgs = "";
                string logFullFilePath = "";
                _debugLog.Info(string.Format("systemScopeLogFile  : {0}", systemScopeLogFile));
              
                systemScopeCmdArgs = string.Format("-log {0} -OsInfo -DriverList -NetworkAdapter -PCH -SMBIOS -GfxInfo -BatteryInfo -ProcessorInfo -FirmwareVersion -MEInfo -ICCInfo", systemScopeLogFile);
                if (Directory.Exists(systemScopeLogPath))
                {
                    logFullFilePath = systemScopeLogFullPath;
                }
                else
                {
                    // When the shared log folder is missing, the log is searched for under the
                    // tool's own install tree; this yields an empty string if no earlier log is
                    // there.
                    logFullFilePath = GetSysScopeLogFilePath(ToolPath);
                }
                _debugLog.Info(string.Format("systemScopeLogFullPath before delete: {0}", logFullFilePath));
                // Stale tool instances are killed before the old log is deleted, so no earlier run
                // can hold the file open or write into it during the new run.
                KillExistingSystemScopeCMDProcesses();
                // The old log is deleted first so the File.Exists check after the run can only
                // find output written by this run.
                DeletePreviousSysScopeLog(logFullFilePath);
                

                try
               {
                    int exitStatus;
                    using (CMD c = new CMD())
                    {
                        _debugLog.InfoFormat("Running system scope tool {0} with this arguments {1}", _cmdToolName, systemScopeCmdArgs);
                        // The tool is given 60000 ms, that is one minute, to finish.
                        c.RunCommandLine(ToolPath, _cmdToolName, systemScopeCmdArgs, 60000, out stdOut, out stdErr);
                        exitStatus = c.ExitCode;
                    }

                     _debugLog.InfoFormat("System scope tool finished executing. exit code is {0}", exitStatus);
                    // The search is repeated after the run because the log file may exist only
                    // once the tool has written it.
                    if (!Directory.Exists(systemScopeLogPath))
                    {
                        logFullFilePath = GetSysScopeLogFilePath(ToolPath);
                    }
                    _debugLog.InfoFormat("System scope tool log file path {0}", logFullFilePath);

                    if (!string.IsNullOrWhiteSpace(stdErr))
                    {
                        _debugLog.Error(stdErr);
                       
                    }

                    // A nonzero exit code skips the read and falls through to return false with an
                    // empty stdOut.
                    if (exitStatus == 0)
                    {
                        if (File.Exists(logFullFilePath))
                        {
                            stdOut = File.ReadAllText(logFullFilePath);
                            return true;
                        }
                        else
                        {
                            // This exception is caught just below and rethrown as a generic
                            // ToolFailedToRun exception, so callers see only that message.
                            throw new FileNotFoundException("Unable to find System Scope log file ", logFullFilePath);
                        }
                    }
                }
               catch (Exception ex)
               {
                   _debugLog.Error("System Scope tool Failed to run.:" + ex.Message);
                   // Any failure, including a missing log file, reaches the caller as
                   // ToolFailedToRun; the first cause is kept only in the log.
                   throw new Exception(ToolFailedToRun);
               }
               finally
               {
                   // The log is deleted on every path, even after a successful read, so the next
                   // call always starts without a log file.
                   DeletePreviousSysScopeLog(logFullFilePath);
               }
                stdOut = string.Empty;
                
                return false;

            }
            
            
        }

        private void KillExistingSystemScopeCMDProcesses()
        {
            // The tool's process name is the executable name without ".exe", so every running
            // command-line instance is matched and killed before a new run starts.
            Process[] systemScopeExe = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(_cmdToolName));
            _debugLog.Info(string.Format("process count : {0}", systemScopeExe.Length));
            if (systemScopeExe.Length > 0)
            {
                foreach (Process p in systemScopeExe)
                {
                    p.Kill();
                }
            }
        }

        private static string GetSysScopeLogFilePath(string sysScopeFolder)
        {
            // The search covers all subfolders and takes the first match; the order of matches is
            // left to the file system.
            string[] sysScopeFiles = Directory.GetFiles(sysScopeFolder, AppConfig.SystemScopeOutputFileName, SearchOption.AllDirectories);
            string sysScopePath = string.Empty;
            if (sysScopeFiles.Length > 0)
            {
                sysScopePath = sysScopeFiles[0];
            }
            return sysScopePath ;
        }

        private static void DeletePreviousSysScopeLog(string systemScopeLogFullPath)
        {
            if (File.Exists(systemScopeLogFullPath))
            {
                File.Delete(systemScopeLogFullPath);
            }
        }

        public string FileVersion
        {
            get
            {
                // If the service is not running, ToolPath is empty and the combined path is just
                // the executable name, looked up in the current directory.
                var ScopeToolVersion = FileVersionInfo.GetVersionInfo(Path.Combine(ToolPath, _cmdToolName));
                return ScopeToolVersion.FileVersion;
            }
          
        }
    }
}
