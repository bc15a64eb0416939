/*
 * Puts the host into sleep, hibernation or power-off, restarts it, and turns wake-on-LAN on or off
 * for a few recognised network adapters. S3 and S4 call the native SetSuspendState, S5 and Reset
 * launch the system shutdown command, and SwitchState maps the numbers 3, 4 and 5 onto the first
 * three. setHostWakeOnLan scans WMI network adapters by description and then takes one of three
 * paths: a command-line tool, a cscript script, or a registry update followed by a restart. The
 * static _isSetWakeOnLanSucceed flag is cleared at the start of setHostWakeOnLan, set by whichever
 * path succeeds, and read back through isSetWakeOnLanSucceed; because it is static, every instance
 * shares it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.ServiceModel;
using log4net;

namespace Utils
{
    /// <summary>
    /// With IncludeExceptionDetailInFaults set, exception details from this service's operations
    /// are passed back to WCF clients inside the fault instead of a generic fault.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class WindowsStateManager : IOsStateManager
    {
        private static readonly ILog _debugLog = LogManager.GetLogger(typeof(WindowsStateManager));
        /// <summary>
        /// Selects the configuration path in setHostWakeOnLan; adapters matching IntelLPT are also
        /// recorded as intelCPT, so both share one path.
        /// </summary>
        private enum NICType { nonIntel = 0, intelIBX = 1, intelCPT = 2 , intelCantiga = 3};
        /// <summary>
        /// Both paths start with a backslash because they are appended directly to the Program
        /// Files folder path, with no Path.Combine.
        /// </summary>
        private const string SetWOLScriptInProgramFilesIBX = @"\Intel\NCS2\Scripts\Adapter_SetSetting.vbs";
        private const string SetWOLScriptInProgramFilesUsingProset = @"\Intel\DMIX\CL\PROSetCL.exe";
        
        /// <summary>
        /// Compared with an exact, case-sensitive Equals against the WMI Description property, so
        /// any difference in spelling leaves the adapter unmatched.
        /// </summary>
        private const string IntelDesktopIBX = "Intel(R) 82578DM Gigabit Network Connection";
        private const string IntelMobileIBX = "Intel(R) 82577LM Gigabit Network Connection";
        private const string IntelCPT = "Intel(R) 82579LM Gigabit Network Connection";
        private const string IntelCantiga = "Intel(R) 82567LM Gigabit Network Connection";
        private const string IntelLPT = "Intel(R) Ethernet Network Connection i217-LM";
        /// <summary>
        /// Static, so a result set by one call or instance is seen by all, until the next
        /// setHostWakeOnLan clears it.
        /// </summary>
        private static bool _isSetWakeOnLanSucceed = false;

        /// <summary>
        /// Returns a bool; SetLastError lets Marshal.GetLastWin32Error report the cause after a
        /// false return.
        /// </summary>
        [DllImport("Powrprof.dll", SetLastError = true)]
        static extern bool SetSuspendState(bool hibernate, bool forceCritical, bool disableWakeEvent);

        public bool isSetWakeOnLanSucceed()
        {
            return _isSetWakeOnLanSucceed;
        }

        public void S3()
        {
            // hibernate=false requests sleep; forceCritical and disableWakeEvent are false, so
            // wake events stay enabled.
            SetSuspendState(false, false, false);
        }

        public void S4()
        {
            // hibernate=true requests hibernation, with the same flags as S3.
            SetSuspendState(true, false, false);
        }

        public void S5()
        {
            if (_debugLog.IsDebugEnabled)
            {
                _debugLog.DebugFormat("---> S5()");
            }

            if (_debugLog.IsDebugEnabled)
            {
                _debugLog.Debug("Invoking shutdown");
            }

            if (_debugLog.IsDebugEnabled)
            {
                _debugLog.DebugFormat("OS Version = {0}", Environment.OSVersion.VersionString);
            }

            string shutDownCmdLineArgs;
            // A major version of exactly 6 takes "/p /f", which turns the machine off at once and
            // forces applications closed; any other major version takes "-s -f -t 0", a forced
            // shutdown with zero delay.
            if (Environment.OSVersion.Version.Major == 6) // windows vista and windows 7
            {
                shutDownCmdLineArgs = "/p /f";
            }
            else
            {
                shutDownCmdLineArgs = "-s -f -t 0";
            }
            // UseShellExecute must be false for the output and error redirection to work;
            // "ShutDown" is then found through the normal executable search path.
            Process shutDownProcess = Process.Start(new ProcessStartInfo("ShutDown", shutDownCmdLineArgs)
            {
                WindowStyle = ProcessWindowStyle.Hidden,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            
            // Waits at most 5000 ms, because the machine may already be going down.
            shutDownProcess.WaitForExit(5000);

            if (_debugLog.IsDebugEnabled)
            {
                _debugLog.DebugFormat("Exitcode = {0}", shutDownProcess.ExitCode);
            }

            if (_debugLog.IsDebugEnabled)
            {
                // The output streams are read only when debug logging is on, after the wait.
                _debugLog.DebugFormat("STDOUT = {0}", shutDownProcess.StandardOutput.ReadToEnd());
            }

            if (_debugLog.IsDebugEnabled)
            {
                _debugLog.DebugFormat("STDERR = {0}", shutDownProcess.StandardError.ReadToEnd());
            }

            if (_debugLog.IsDebugEnabled)
            {
                _debugLog.DebugFormat("<--- S5()");
            }
        }

        public void Reset()
        {
            // "/r /f /t 00" restarts at once and forces applications closed; unlike S5, there is
            // no wait and no output capture.
            Process restartProcess = Process.Start(new ProcessStartInfo("ShutDown", @"/r /f /t 00")
            {
                WindowStyle = ProcessWindowStyle.Hidden
            });
        }

        /// <summary>
        /// Any value other than 3, 4 or 5 does nothing.
        /// </summary>
        public void SwitchState(Int32 stateX)
        {
            switch (stateX)
            {
                case 3:
                    S3();
                    break;

                case 4:
                    S4();
                    break;

                case 5:
                    S5();
                    break;
            }
        }

        public void setHostWakeOnLan(bool enable)
        {
            // Stays nonIntel when no connected adapter matches, which sends the switch below to
            // the logging-only case.
            NICType NICIs = NICType.nonIntel;
            // Cleared first so that a success from an earlier call is not reported for this one.
            _isSetWakeOnLanSucceed = false;

            // SelectQuery with only a class name selects every Win32_NetworkAdapter instance with
            // all of its properties.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(new SelectQuery("Win32_NetworkAdapter")))
            {
                ManagementObjectCollection networkCollection = searcher.Get();

                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.DebugFormat("going over WMI objects to find intel NIC");
                }

                foreach (ManagementObject queryObj in networkCollection)
                {
                    string description = queryObj["Description"].ToString();
                    // Adapters without a NetConnectionStatus value are skipped, whatever their
                    // description.
                    if (null != queryObj["NetConnectionStatus"])
                    {
                        // IBX and LPT matches break out of the loop, but CPT and Cantiga matches
                        // do not, so a later adapter can overwrite them; for example, a CPT
                        // adapter followed by a Cantiga adapter ends as intelCantiga, while an IBX
                        // adapter stops the scan at once.
                        if (description.Equals(IntelDesktopIBX) || description.Equals(IntelMobileIBX))
                        {
                            NICIs = NICType.intelIBX;

                            if (_debugLog.IsDebugEnabled)
                            {
                                _debugLog.DebugFormat("found IBX suitable Intel NIC: " + description);
                            }
                            break;
                        }
                        else if (description.Equals(IntelLPT)) 
                        {
                            // LPT adapters take the CPT path below.
                            NICIs = NICType.intelCPT;
                            if (_debugLog.IsDebugEnabled)
                            {
                                _debugLog.DebugFormat("found IBX suitable Intel NIC: " + description);
                            }
                            break;
                        }
                        else if (description.Equals(IntelCPT))
                        {
                            NICIs = NICType.intelCPT;

                            if (_debugLog.IsDebugEnabled)
                            {
                                _debugLog.DebugFormat("found CPT suitable Intel NIC: " + description);
                            }
                        }
                        else
                        {
                            // Any other description leaves NICIs unchanged.
                            if (description.Equals(IntelCantiga))
                            {
                                NICIs = NICType.intelCantiga;

                                if (_debugLog.IsDebugEnabled)
                                {
                                    _debugLog.DebugFormat("found Cantiga suitable Intel NIC: " + description);
                                }
                            }
                        }
                    }
                    //Release resource
                    queryObj.Dispose();
                }
            }
            

            switch (NICIs)
            {
                case NICType.intelCPT:
                    {
                        // The returned bool is not used here; the result is reported only through
                        // the shared flag.
                        setWOLOptionsForLanDriverUsingProset(enable);
                        break;
                    }
                case NICType.intelIBX:
                    {
                        //if configuring WOL options using PROSet fails, fall back to the IBX script
                        if (!setWOLOptionsForLanDriverUsingProset(enable))
                        {
                            // Runs only when the tool path returned false, which includes the case
                            // where the tool is not installed.
                            setWOLOptionsForIBXLanDriver(enable);
                        }
                        break;
                    }
                case NICType.intelCantiga:
                    {
                        // The flag is set as soon as UpdateHostWOLMultiple returns, and Reset then
                        // starts a forced, immediate restart.
                        RegistryUtils.UpdateHostWOLMultiple(enable);
                        _isSetWakeOnLanSucceed = true;
                        Reset();
                        break;
                    }
                case NICType.nonIntel:
                    {
                        if (_debugLog.IsDebugEnabled)
                        {
                            _debugLog.DebugFormat("didn't find any NIC in WMI that can be configured with WOL options");
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// configuring WOL options for IBX using script 
        /// </summary>
        /// <param name="enable"></param>
        private bool setWOLOptionsForIBXLanDriver(bool enable)
        {
            string sOutput, sErrorOutput;
            string WakeOnLanMagicPacket = "";
            // The setting names depend on the OS: major version 5 or lower, or 6.0, uses "WakeOn",
            // and anything newer uses "*WakeOnMagicPacket"; EnablePME keeps the same name on every
            // version.
            string EnablePME = "";
            //Set values for registry key we will be changing
            //For Vista and XP
            //     Value        Description
            //     0            Do not wake from S3 cold
            //     1            Enable wake from S3 cold
            //     2            Enable wake from S3 and S4 cold

            //for WIN-2000 and MCUI boot env.
            //    0            Disable MPT
            //    1            Enable MPT
            if (Environment.OSVersion.Version.Major <= 5 || (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 0))
                WakeOnLanMagicPacket = "WakeOn";
            else
                WakeOnLanMagicPacket = "*WakeOnMagicPacket";

            EnablePME = "EnablePME";

            //set values to match or not match the registry key WakeOnLanMagicPacket/WakeOn
            //This is the second of two known dependencies - the OS and Driver dependency.
            string valWOLenable4Reg, valEnablePME4Reg;

            if (_debugLog.IsDebugEnabled)
            {
                _debugLog.DebugFormat("OS Version = {0}", Environment.OSVersion.VersionString);
            }
            // When enabling, the wake setting gets "2" on version 5 or lower and on 6.0, and "1"
            // on newer versions, while EnablePME gets "1"; when disabling, both get "0". For
            // example, enabling on 6.1 sends *WakeOnMagicPacket 1 and EnablePME 1.
            if (enable)
            {
                if (Environment.OSVersion.Version.Major <= 5 || (Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 0))
                    valWOLenable4Reg = "2";
                else
                    valWOLenable4Reg = "1";
                valEnablePME4Reg = "1";
            }
            else
            {
                valWOLenable4Reg = "0";
                valEnablePME4Reg = "0";
            }

            // check for file existence
            string OSSetWakeOnLanFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + SetWOLScriptInProgramFilesIBX;

            if (_debugLog.IsDebugEnabled)
            {
                _debugLog.DebugFormat("checking if script file for setting WOL exist (" + OSSetWakeOnLanFilePath + ")");
            }

            // If the script is missing, nothing runs and the method returns the shared flag. On
            // the only shown call path, that flag is false here, because setHostWakeOnLan cleared
            // it and the preceding tool call did not set it.
            if (File.Exists(OSSetWakeOnLanFilePath))
            {
                bool received_wake_from_off_answer = false;
                bool received_wol_answer = false;

                // Both settings are sent through one CMD instance as cscript runs from the system
                // directory, with the quoted script path, "1", the setting name and the value as
                // arguments, for example "<script>" 1 EnablePME 1.
                using (CMD runCli = new CMD())
                {
                    // configure EnablePME
                    runCli.RunCommandLine(Environment.SystemDirectory, "cscript.exe", "\"" + OSSetWakeOnLanFilePath + "\" 1" + " " + EnablePME + " " + valEnablePME4Reg, null, out sOutput, out sErrorOutput);

                    if (_debugLog.IsDebugEnabled)
                    {
                        _debugLog.DebugFormat("sending cscript command line for configuring " + EnablePME + " with value " + valEnablePME4Reg);
                        _debugLog.DebugFormat("stdoutput: " + sOutput);
                    }

                    // Success is read only from standard output containing "Successfully set
                    // setting"; the error output is not checked.
                    if (sOutput.IndexOf("Successfully set setting") != -1)
                    {
                        received_wake_from_off_answer = true;
                    }

                    // configure WOL option
                    runCli.RunCommandLine(Environment.SystemDirectory, "cscript.exe", "\"" + OSSetWakeOnLanFilePath + "\" 1" + " " + WakeOnLanMagicPacket + " " + valWOLenable4Reg, null, out sOutput, out sErrorOutput);
                    if (_debugLog.IsDebugEnabled)
                    {
                        _debugLog.DebugFormat("sending cscript command line for configuring " + WakeOnLanMagicPacket + " with value " + valWOLenable4Reg);
                        _debugLog.DebugFormat("stdoutput: " + sOutput);
                    }

                    // The flag below is set only when both commands reported success; if only one
                    // did, the flag stays false even though that one setting was changed.
                    if (sOutput.IndexOf("Successfully set setting") != -1)
                    {
                        received_wol_answer = true;
                    }

                    // if both requests were successed 
                    if (received_wake_from_off_answer && received_wol_answer)
                    {
                        _isSetWakeOnLanSucceed = true;
                    }
                }
            }
            // Returns the shared flag rather than a local result.
            return isSetWakeOnLanSucceed();
        }

        /// <summary>
        /// configuring WOL options for CPT/LPT using script 
        /// </summary>
        /// <param name="enable"></param>
        private bool setWOLOptionsForLanDriverUsingProset(bool enable)
        {
            string sOutput, sErrorOutput;
            string WakeOnLanMagicPacket = "";
            string EnablePME = "";
           
            // Unlike the script path, these names contain spaces, so they are wrapped in quotes
            // when the arguments are built.
            WakeOnLanMagicPacket = "Wake On Magic Packet";
            EnablePME = "Wake From Power Off";

            //set values to match or not match the registry key WakeOnLanMagicPacket/WakeOn
            //This is the second of two known dependencies - the OS and Driver dependency.
            string valWOLenable4Reg, valEnablePME4Reg;

            if (_debugLog.IsDebugEnabled)
            {
                _debugLog.DebugFormat("OS Version = {0}", Environment.OSVersion.VersionString);
            }
            // The tool takes the words "Enabled" and "Disabled" rather than numbers, and both
            // settings get the same word.
            if (enable)
            {
                valWOLenable4Reg = "Enabled";
                valEnablePME4Reg = "Enabled";
            }
            else
            {
                valWOLenable4Reg = "Disabled";
                valEnablePME4Reg = "Disabled";
            }

            // check for file existence
            string OSSetWakeOnLanFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + SetWOLScriptInProgramFilesUsingProset;

            if (_debugLog.IsDebugEnabled)
            {
                _debugLog.DebugFormat("checking if script file for setting WOL exist (" + OSSetWakeOnLanFilePath + ")");
            }

            // When the tool is missing, the absence is logged and the method returns the shared
            // flag, which stays false.
            if (File.Exists(OSSetWakeOnLanFilePath))
            {
                bool received_wake_from_off_answer = false;
                bool received_wol_answer = false;
                string AdapterSettingsString = "";

                // The argument string starts with a space; when enabling it reads:
                // Adapter_SetWakeOnSetting 1 "Wake From Power Off" "Enabled".
                AdapterSettingsString = " Adapter_SetWakeOnSetting 1" + " " + "\"" + EnablePME + "\"" + " " + "\"" + valEnablePME4Reg + "\"";
                using (CMD runCli = new CMD())
                {
                    // configure EnablePME
                    runCli.RunCommandLine("", OSSetWakeOnLanFilePath ,AdapterSettingsString, null, out sOutput, out sErrorOutput);

                    if (_debugLog.IsDebugEnabled)
                    {
                        _debugLog.DebugFormat("sending command line for configuring " + EnablePME + " with value " + valEnablePME4Reg);
                        _debugLog.DebugFormat(OSSetWakeOnLanFilePath + AdapterSettingsString);
                        _debugLog.DebugFormat("stdoutput: " + sOutput);
                    }

                    // An "already set" reply counts as success too, so applying a value that is
                    // already in place still sets the flag.
                    if ((sOutput.IndexOf("Successfully set value") != -1) || ((sOutput.IndexOf("Setting value is already set to") != -1)))
                    {
                        received_wake_from_off_answer = true;
                    }


                    // Built the same way for the second setting, for example
                    // Adapter_SetWakeOnSetting 1 "Wake On Magic Packet" "Disabled".
                    AdapterSettingsString = " Adapter_SetWakeOnSetting 1" + " " + "\"" + WakeOnLanMagicPacket + "\"" + " " + "\"" + valWOLenable4Reg + "\"";

                    // configure WOL option
                    runCli.RunCommandLine(null, OSSetWakeOnLanFilePath, AdapterSettingsString, null, out sOutput, out sErrorOutput);
                    if (_debugLog.IsDebugEnabled)
                    {
                        _debugLog.DebugFormat("sending command line for configuring " + WakeOnLanMagicPacket + " with value " + valWOLenable4Reg);
                        _debugLog.DebugFormat(OSSetWakeOnLanFilePath + AdapterSettingsString);
                        _debugLog.DebugFormat("stdoutput: " + sOutput);
                    }

                    if ((sOutput.IndexOf("Successfully set value") != -1) || ((sOutput.IndexOf("Setting value is already set to") != -1)))
                    {
                        received_wol_answer = true;
                    }

                    // if both requests were successed 
                    if (received_wake_from_off_answer && received_wol_answer)
                    {
                        // Both settings must have succeeded, as in the script path.
                        _isSetWakeOnLanSucceed = true;
                    }
                }
            }
            else
            {
                _debugLog.DebugFormat(OSSetWakeOnLanFilePath + "wasn't found");
            }
            return isSetWakeOnLanSucceed();
        }
    }
}
