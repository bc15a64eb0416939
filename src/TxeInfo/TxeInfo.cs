/*
 * Reports firmware and platform details by running an external info tool chosen for the current
 * platform and parsing its text output. It also reads battery charge and failing devices through
 * WMI. The platform is held in _PlatformVersion, set through UpdatePlatformVersion, and every tool
 * run looks up the tool's path and command again from it. Image reading, saving and flashing each
 * go through a new FWUpdate built from _fwVersion, which UpdateFirmwareVersion replaces. Failures
 * while looking up or running the tool become empty output in the field and status readers.
 */
using System;
using System.ServiceModel;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using Utils.PlatfromDefinitions;
using System.Management;
using System.Text;

using Utils.DataStruct;
using System.Diagnostics;


namespace Utils.TxeInfo
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class TxeInfo : ITxeInfo
    {
        /// <summary>
        /// Firmware version handed to FWUpdate until UpdateFirmwareVersion supplies another one.
        /// </summary>
        private const string _defaultTxeiVersion = "1.0.0.1005";
        private const string _fwVersionLabel = "FW Version:";
        private const string _nfcfwVersionLabel = "NFC FW Version:";
        /// <summary>
        /// Prefix of the numbered register labels that FirmwareStatus reads.
        /// </summary>
        private const string FirmwareStatusLabel = "FW Status Register";

        /// <summary>
        /// Tool lookups match this value against the configured platforms, so it needs
        /// UpdatePlatformVersion before the first tool run.
        /// </summary>
        private APSCommon.General.PlatformVersion _PlatformVersion = APSCommon.General.PlatformVersion.NONE;
        protected Version _fwVersion;
        protected bool _osBits64;

        static private readonly log4net.ILog _debugLog = log4net.LogManager.GetLogger(typeof(TxeInfo));

        public TxeInfo()
        {
            _fwVersion = new Version(_defaultTxeiVersion);
        }

        /// <summary>
        /// Resolved anew on each read: finds the configured platform whose APSPlatformVersion text
        /// equals _PlatformVersion, then asks for the TXEInfo tool of that platform ID, with empty
        /// strings for the last two arguments.
        /// </summary>
        private SystemTool TxeInfoTool
        {
            get
            {
                _debugLog.DebugFormat("Starting TXEINFO  PlatformVersion ()   ={0} ", _PlatformVersion.ToString());

                var PlatformID = SupportedPlatformsConfigurations.Instance.SupportedPlatforms
                  .FirstOrDefault(s => s.APSPlatformVersion.Equals(_PlatformVersion.ToString())).ID;

                _debugLog.DebugFormat("PlatformID TxeInfoTool()   ={0} ", PlatformID);

                var result = SupportedPlatformsConfigurations.Instance.SelectSystemTool(SystemToolType.TXEInfo.ToString(), PlatformID, "", "");
                _debugLog.DebugFormat(" TxeInfoTool() path={0} , cmd {1} ", result.Path, result.Command);
                return result;
            }
        }

        /// <summary>
        /// The command comes from a fresh TxeInfoTool read while the path comes from the caller, so
        /// each run performs the lookup twice. An empty string is returned on a failed launch, a
        /// non-zero exit code or the tool's unsupported-platform message; otherwise stdout and
        /// stderr are joined so the parser sees text from both.
        /// </summary>
        private string RunTxeInfoExecutable(string path, string args)
        {
            string output = "";
            string error = "";
            string txeinfoCmd = TxeInfoTool.Command;

            int exitCode;
            bool result;
            using (CMD cmd = new CMD())
            {
                result = cmd.RunCommandLine(path, txeinfoCmd, args, 3000, out output, out error);
                exitCode = cmd.ExitCode;
            }
            if (exitCode != 0 || !result)
            {
                _debugLog.Warn("TXEInfoWin: Can't run TXEInfo.");
                return "";
            }
            if ((output + error).Contains("Unknown or unsupported hardware platform"))
            {
                _debugLog.Warn("TXEInfoWin: TXEInfo version does not support the current platform.");
                return "";
            }
            return output + error;
        }

        private string GetTxeInfoField(string fieldName)
        {
            try
            {
                // Colons are removed from the label, so "FW Version:" becomes the argument -feat
                // "FW Version"; callers still parse the output with the label that keeps its
                // colon.
                string args = string.Format("-feat \"{0}\"", fieldName.Replace(":", ""));
                return RunTxeInfoExecutable(TxeInfoTool.Path, args);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// Whitespace or empty input also throws ArgumentNullException. The flag is only ever set
        /// to true: "x64" sets it, while "32" leaves whatever value it had.
        /// </summary>
        public void UpdateOsBits(string bits)
        {
            if (string.IsNullOrWhiteSpace(bits))
                throw new ArgumentNullException("bits");

            if (bits.Contains("64"))
                _osBits64 = true;
        }
        /// <summary>
        /// A null version is ignored and the previous one, initially the default, stays.
        /// </summary>
        public void UpdateFirmwareVersion(Version version)
        {
            if (version != null)
                _fwVersion = version;
        }

        public uint Sku
        {
            get
            {

                if (_debugLog.IsDebugEnabled) { _debugLog.Debug("--> Sku"); }

                ParseString parse = new ParseString();
                var temp = GetTxeInfoField("FW Capabilities:");

                string sku = parse.parseInfoOutput(temp, "FW Capabilities:");

                if (_debugLog.IsDebugEnabled) { _debugLog.DebugFormat("<-- Sku = {0}", sku); }
                // UInt32.Parse throws unless the parsed text is a decimal number in uint range, so
                // this getter can throw where the string getters return text.
                return UInt32.Parse(sku);
            }
        }


        public string FirmwareVersion
        {
            get
            {
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.Debug("--> FirmwareVersion()");
                }
                string fwVersion;

                ParseString parser = new ParseString();
                fwVersion = parser.parseInfoOutput(GetTxeInfoField(_fwVersionLabel), _fwVersionLabel);
                if (_debugLog.IsDebugEnabled) { _debugLog.DebugFormat("<-- FirmwareVersion() = {0}", fwVersion); }
                return fwVersion;
            }
        }

        private string SysScopeVersion
        {
            get
            {
                SysScope sys = new SysScope();
                return sys.FileVersion;
            }
        }

        /// <summary>
        /// Like SaveCurrentImageToFile and FWUpdate below, builds a fresh FWUpdate from the current
        /// _fwVersion, so a version set through UpdateFirmwareVersion applies to later calls only.
        /// </summary>
        public string GetFWVersionOfImageFile(string imagePath)
        {
            FWUpdate fw = new FWUpdate(_fwVersion);
            return fw.GetFWVersionOfImageFile(imagePath);
        }

        public void SaveCurrentImageToFile(string savingImageFullpath)
        {
            FWUpdate fw = new FWUpdate(_fwVersion);
            fw.SaveImageWithFWUpdate(savingImageFullpath);
        }
        /// <summary>
        /// This method shares its name with the FWUpdate type; the new expression inside it still
        /// creates the type.
        /// </summary>
        public void FWUpdate(string inputImageFullPath)
        {
            FWUpdate fw = new FWUpdate(_fwVersion);
            fw.FWUpdateWithFWUpdate(inputImageFullPath);
        }

        public string NfcFwVersion
        {
            get
            {
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.Debug("--> NFC FirmwareVersion()");
                }
                string fwVersion;

                ParseString parser = new ParseString();
                fwVersion = parser.parseInfoOutput(GetTxeInfoField(_nfcfwVersionLabel), _nfcfwVersionLabel);
                if (_debugLog.IsDebugEnabled) { _debugLog.DebugFormat("<-- NFCFirmwareVersion() = {0}", fwVersion); }
                return fwVersion;
            }
        }

        public string BiosExtensionVersion
        {
            get
            {
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.Debug("--> SOCVersion()");
                }
                string fwVersion;

                ParseString parser = new ParseString();
                // Reads the tool's SOC Version field rather than a field named after the property.
                fwVersion = parser.parseInfoOutput(GetTxeInfoField("SOC Version:"), "SOC Version:");
                if (_debugLog.IsDebugEnabled) { _debugLog.DebugFormat("<-- SOCVersion() = {0}", fwVersion); }
                return fwVersion;
            }
        }

        public string AgentVersion
        {
            get
            {

                return AssemblyVersionAndPath.GetVersion();
            }
        }


        public string AgentPath
        {
            get
            {
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }


        public string FirmwareStatus
        {
            get
            {
                ParseString parse = new ParseString();
                // The tool runs once and its output is parsed repeatedly.
                string fwsts = GetFWStatus();
                StringBuilder fwstsStr = new StringBuilder();
                int r = 1;
                string fwstsRegisterValue = parse.parseInfoOutput(fwsts, FirmwareStatusLabel + r.ToString());

                // Labels are tried as "FW Status Register1", "FW Status Register2" and so on until
                // one yields empty text or "N/A". With three registers present the result has
                // three lines, each "FWSTS" and the number followed directly by the register text.
                while (!String.IsNullOrEmpty(fwstsRegisterValue) && fwstsRegisterValue != "N/A")
                {
                    fwstsStr.AppendFormat("FWSTS{0}{1}\n", r, fwstsRegisterValue);
                    r++;
                    fwstsRegisterValue = parse.parseInfoOutput(fwsts, FirmwareStatusLabel + r.ToString());
                }

                return fwstsStr.ToString();
            }
        }

        private string GetFWStatus()
        {
            try
            {
                // Caught like GetTxeInfoField, so a failed run hands the parser an empty string.
                return RunTxeInfoExecutable(TxeInfoTool.Path, " -fwsts");
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public void UpdatePlatformVersion(APSCommon.General.PlatformVersion platformVersion)
        {
            _PlatformVersion = platformVersion;
        }

        /// <summary>
        /// Returns the charge of the last battery enumerated: 0 when WMI lists none, -1 when that
        /// battery has no DesignVoltage value, otherwise its EstimatedChargeRemaining.
        /// </summary>
        public int CheckBatteryCharge()
        {
            int EstimatedChargeRemaining = 0;

            using (ManagementObjectSearcher objOSDetails = new ManagementObjectSearcher(@"root\CIMV2", "select * from Win32_Battery"))
            {
                foreach (ManagementObject objMgmt in objOSDetails.Get())
                {
                    if (objMgmt["DesignVoltage"] != null)
                    {
                        EstimatedChargeRemaining = Convert.ToInt16(objMgmt["EstimatedChargeRemaining"]);

                    }
                    else
                    {
                        EstimatedChargeRemaining = -1;
                    }
                }
                return EstimatedChargeRemaining;
            }



        }



        /// <summary>
        /// Lists every device whose ConfigManagerErrorCode is non-zero and reports those whose code
        /// is not in statusCodes, a comma-separated list compared as exact text. With "22,28", a
        /// device at code 28 is ignored, while one at code 10 is reported and makes the result
        /// true. With "22, 28", code 28 is reported, because the split keeps the space. message is
        /// always overwritten, with empty text when nothing is reported.
        /// </summary>
        public bool GetPlatformDevices(ref string message, string statusCodes)
        {
            bool isDevicesFailedHW = false;

            StringBuilder builder = new StringBuilder();

            using (ManagementObjectSearcher search = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode <> 0"))
            {
                foreach (ManagementObject obj in search.Get())
                {
                    string desc = Convert.ToString(obj["Description"]);
                    string caption = Convert.ToString(obj["Caption"]);
                    string name = Convert.ToString(obj["Name"]);
                    int deviceStatus = Convert.ToInt32(obj["ConfigManagerErrorCode"]);
                    string status = Convert.ToString(obj["Status"]);
                    List<string> outputCodes = new List<string>();
                    if (!string.IsNullOrEmpty(statusCodes))
                    {
                        outputCodes = statusCodes.Split(new char[] { ',' }).ToList();
                    }
                    if (!outputCodes.Contains(deviceStatus.ToString()))
                    {
                        isDevicesFailedHW = true;
                        string deviceStatusDesc = GetDeviceStatusDescription(deviceStatus);
                        // Devices without a Name are reported as Unknown Device.
                        if (string.IsNullOrEmpty(name))
                        {
                            name = "Unknown Device";
                        }
                        // Codes missing from the status table are reported by number only.
                        if (string.IsNullOrEmpty(deviceStatusDesc))
                        {
                            builder.AppendFormat("{0}, ErrorCode: {1}. \n", name, deviceStatus);
                        }
                        else
                        {
                            builder.AppendFormat("{0}, Error: {1} (ErrorCode: {2}). \n", name, deviceStatusDesc, deviceStatus);
                        }
                    }
                }
            }

            message = builder.ToString();

            return isDevicesFailedHW;
        }

        private string GetDeviceStatusDescription(int code)
        {
            // Takes the first entry with a matching code from the shared PlatformDevicesStatusCode
            // table; no match gives an empty string, which selects the shorter message format
            // above.
            StatusCode retStatus = PlatformDevicesStatusCode.Instance.StatusCodes.Where(r => r.Code == code).FirstOrDefault();

            if (retStatus != null)
            {
                return retStatus.Description;
            }
            return String.Empty;
        }








    }
}
