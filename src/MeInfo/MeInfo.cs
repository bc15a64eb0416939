/*
 * Gathers Intel ME firmware, driver and host details for a WCF service. Most values come from
 * running the MEInfo tool chosen from the platform configuration, via GetMeInfoField, and pulling
 * one labelled line out with ParseString. The rest come from WMI in root\Intel_ME and root\CIMV2,
 * service image paths in the registry, HECI calls, PCI configuration reads, AMT connections and
 * PowerShell. The instance state _fwVersion, _platformID and _osBits64 steers every MEInfo run.
 * Callers should set it through UpdateFirmwareVersion, UpdatePlatformID or UpdatePlatformVersion,
 * and UpdateOsBits, before reading the MEInfo-backed properties, because the platform ID is
 * resolved lazily on first use and then kept.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceProcess;
using System.Text;

using HLAPI.Wireless;

using Microsoft.Win32;

using PetsPowerDataStructure;
using PowerDataStructure;
using Utils.PlatfromDefinitions;
using Utils;
using Utils.Configuration;
using Utils.DataStruct;

using APSCommon.General;

using log4net;

using Intel.Manageability;
using Intel.Manageability.PowerPackages;

using vProSystemAccessLib;
using vProSystemAccessLib.AMTHIMessages;
using vProSystemAccessLib.FWUMessages;

namespace Utils.MeInfo
{
    /// <summary>
    /// IncludeExceptionDetailInFaults is on, so exceptions thrown here reach WCF callers as faults
    /// that carry the exception details. This matters because many getters below let parser, WMI or
    /// registry exceptions escape.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class MeInfo : IMeInfo
    {
        /// <summary>
        /// These are labels for lines of MEInfo output. Each getter passes the same label to
        /// GetMeInfoField to pick the line and to parseInfoOutput to strip it off. A label must
        /// therefore match the tool's text exactly, including any trailing colon.
        /// </summary>
        private const string JEDECID1 = "SPI Flash ID #1:";
        private const string JEDECID2 = "SPI Flash ID #2:";
        private const string WLANDriverVersion = "Wireless Driver Version:";
        private const string DefaultMeVersion = "11.0";    
        private const string STR_LMS = "LMS";
        private const string STR_MEBxVersion = "MEBx Version:";
        private const string STR_FWCapabilities = "FW Capabilities:";
        private const string OobServiceName = "OOB_Service";
        private const string FWVersionLabel = "FW Version:";
        private const string MCodeMismatchLabel = "Wireless Micro-code Mismatch:";
        private const string NfcFwVersionLabel = "NFC FW Version:";
        private const string NfcLoaderVersionLabel = "NFC Loader Version:";
        private const string NfcRadioTypeLabel = "NFC Radio Type:";

        /// <summary>
        /// This prefix matches the text GetFWStatus builds. FirmwareStatus appends 1, 2, 3 and so
        /// on to it, so it must stay equal to the start of those lines.
        /// </summary>
        private const string FirmwareStatusLabel = "FW Status Register";
        private const string GetPidMethodName = "GetPID";
        private const string PidFieldName = "PID";
        /// <summary>
        /// Composite format filled with a service name. For example, LMS gives a key path ending in
        /// Services\LMS\, which GetServiceExeInformation reads.
        /// </summary>
        private const string ServicesRegKey = @"HKEY_LOCAL_MACHINE\System\CurrentControlSet\Services\{0}\";
        private const string ServiceImagePathField = "ImagePath";
        private const string MCodeInstalledLabel = "WLAN uCode Config ID Installed";
        private const string MCodeRequiredLabel = "WLAN uCode Config ID Required";
        private const string FirmwareWLANLabel = "Wireless LAN in Firmware";
        private const string HardwareWLANLabel = "Wireless LAN Hardware";
        /// <summary>
        /// Wi-Fi link policy values that SetLinkPolicyAvailableInS0 compares against and writes.
        /// </summary>
        private const WiFiLinkPolicy WiFiLinkPolicyDisabled = (WiFiLinkPolicy)3;
        private const WiFiLinkPolicy WiFiLinkPolicyAvailableInS0 = (WiFiLinkPolicy)32768;
        private readonly string _meInfoPath;
        private static readonly ILog _debugLog = LogManager.GetLogger(typeof(MeInfo));
        /// <summary>
        /// Firmware version used to find the platform ID when none is set. It is also handed to
        /// every FWUpdate helper the image methods create. The default constructor starts it at
        /// 11.0.
        /// </summary>
        private Version _fwVersion;
        /// <summary>
        /// Platform ID passed to SelectSystemTool. An empty or null value makes MeInfoTool look it
        /// up from _fwVersion on its next use.
        /// </summary>
        private string _platformID;
        /// <summary>
        /// Passed to every GetMeInfoField call. Only UpdateOsBits sets it, and nothing sets it back
        /// to false.
        /// </summary>
        private bool _osBits64;

        /// <summary>
        ///     PetsPowerDataStructure.PlatformSize target platform size (1 or 5)
        ///     If it is greyed out, disable usage of the other size
        /// <param name="platformSize"></param>
        /// </summary>
        private PlatformSize _PlatformSize = PlatformSize.Size5Mb;

        /// <summary>
        /// Starts from the DefaultMeVersion string, so tool lookup uses the platform configured for
        /// 11.0 until another version or ID is supplied.
        /// </summary>
        public MeInfo()
        {
            _meInfoPath = AppDomain.CurrentDomain.BaseDirectory + @"Extensions\Bin\MEInfo\";
            _fwVersion = new Version(DefaultMeVersion);
            _platformID = string.Empty;
        }

        /// <summary>
        /// System.Version parsing throws for text without at least a major and a minor part, so
        /// "11" fails while "11.0" or "12.0.5" work. _platformID stays null here, which MeInfoTool
        /// treats the same as empty.
        /// </summary>
        public MeInfo(string version)
        {
            _meInfoPath = AppDomain.CurrentDomain.BaseDirectory + @"Extensions\Bin\MEInfo\";
            _fwVersion = new Version(version);
        }

        /// <summary>
        /// Any text containing "64" turns the 64-bit flag on, for example "64-bit". Text such as
        /// "32-bit" leaves the current value as it is rather than clearing it. Null, empty or blank
        /// input throws ArgumentNullException.
        /// </summary>
        public void UpdateOsBits(string bits)
        {
            if (string.IsNullOrWhiteSpace(bits))
            {
               throw new ArgumentNullException("bits");
            }

            if (bits.Contains("64"))
            {
                _osBits64 = true;
            }
        }

        #region WMI

        public static ManagementObjectSearcher GetAllWMIFields()
        {
            ManagementObjectSearcher result;
            using (var searcher =
                new ManagementObjectSearcher("root\\CIMV2",
                    String.Format("SELECT * FROM Win32_SystemDriver ")))
            {
                result = searcher;
            }
            return result;
        }

        private static string GetDriverVersion(string driverName)
        {
            var versionString = "N/A";
            // Backslashes and double quotes are escaped so the name can sit inside the WQL string
            // literal. The LIKE pattern then matches any driver whose name contains it, and
            // entries whose ExitCode is 1077 are left out.
            var escapedName = (driverName ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"");
            using (var searcher =
                   new ManagementObjectSearcher("root\\CIMV2",
                       String.Format("SELECT * FROM Win32_SystemDriver WHERE (Name LIKE \"%{0}%\" and ExitCode<>1077)",escapedName))
                  )
            {
                // Every matching driver whose file exists overwrites versionString, so the last
                // one enumerated wins. Within one file, FileVersion takes precedence over
                // ProductVersion. N/A remains when nothing matches.
                foreach (var queryObj in searcher.Get())
                {
                    var path = ((ManagementObject)queryObj)["PathName"].ToString();
                    if (File.Exists(path))
                    {
                        var fVersionInfo = FileVersionInfo.GetVersionInfo(path);
                        if (!String.IsNullOrEmpty(fVersionInfo.ProductVersion))
                        {
                            versionString = fVersionInfo.ProductVersion;
                        }
                        if (!String.IsNullOrEmpty(fVersionInfo.FileVersion))
                        {
                            versionString = fVersionInfo.FileVersion;
                        }

                    }
                }

            }
            return versionString;
        }

        /// <summary>
        /// Reads the service's ImagePath from the registry and returns version data for that file.
        /// A path wrapped in quotes, such as "C:\Tools\svc.exe", has its first and last characters
        /// removed. If the key or value is absent, the registry call yields null and ToString
        /// throws; LmsVersion passes that exception on, while UnsVersion catches it.
        /// </summary>
        private static FileVersionInfo GetServiceExeInformation(string serviceName)
        {
            var path = Registry.GetValue(String.Format(ServicesRegKey, serviceName), ServiceImagePathField, null).
                                 ToString();
            if (path[0] == '\"')
            {
                path = path.Substring(1, path.Length - 2);
            }
            if (_debugLog.IsDebugEnabled)
            {
                _debugLog.DebugFormat("GetServiceExeInformation(), Service Path: {0}", path);
            }
            return FileVersionInfo.GetVersionInfo(path);
        }

        /// <summary>
        /// Queries every instance of the given class in root\Intel_ME and returns the named
        /// property from the last instance enumerated, or null when there are no instances. A null
        /// property value throws. Any exception is logged at error level and rethrown.
        /// </summary>
        private static string GetParametersFromMofs(string parameter, string className)
        {
            try
            {
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.DebugFormat("--> GetParametersFromMofs(\"{0}\")", parameter);
                }
                var scope = new ManagementScope(@"root\Intel_ME");
                var query = new SelectQuery( String.Format("SELECT * FROM {0}", className));
                string result = null;
                using (var searcher = new ManagementObjectSearcher(scope, query))
                {
                    using (var queryCollection = searcher.Get())
                    {
                        foreach (ManagementObject result1 in queryCollection)
                        {
                            result = result1[parameter].ToString();
                        }
                    }
                }

                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.DebugFormat("<-- GetParametersFromMofs() = {0}", result);
                }
                return result;
            }
            catch (Exception ex)
            {
                if (_debugLog.IsErrorEnabled)
                {
                    _debugLog.ErrorFormat("Exception: {0}, Source:{1}, StackTrace: {2}", ex.Message, ex.Source, ex.StackTrace);
                }
                throw;
            }
        }

        /// <summary>
        /// Invokes a parameterless WMI method on a class in root\Intel_ME and returns both the
        /// parsed ReturnValue and the raw output object. It throws when no output object comes back
        /// or when ReturnValue is not an unsigned integer, so callers only ever see numeric return
        /// codes.
        /// </summary>
        private static uint CallWmiMethod(String mofClass, string method, out ManagementBaseObject outParams)
        {
            uint ret;
            using (
                    var mc = new ManagementClass(@"root\Intel_ME", mofClass,null)
                    )
            {
                outParams = mc.InvokeMethod(method, null, null);
                if (outParams == null)
                {
                    throw new Exception("Unable to get WMI Parameters");
                }
                if (!uint.TryParse(outParams["ReturnValue"].ToString(),out ret))
                {
                    throw new Exception(
                        String.Format("Unable to convert WMI Return Value to int, ReturnValue={0}", ret));
                }
            }
            return ret;
        }
#endregion

        #region MEInfoHelper
        /// <summary>
        /// Null is ignored and the previous version stays. The platform ID is not cleared here, so
        /// a new version only changes tool selection while _platformID is still empty.
        /// </summary>
        public void UpdateFirmwareVersion(Version version)
        {
            if (version!=null)
            {
                _fwVersion = version;
            }
        }

        /// <summary>
        /// Overrides any ID resolved so far. Passing null or empty makes MeInfoTool resolve it
        /// again from _fwVersion.
        /// </summary>
        public void UpdatePlatformID(string platformID)
        {
            _platformID = platformID;
        }

        /// <summary>
        /// Resolves the MEInfo tool for the current platform. When no ID is set, the first
        /// configured platform whose Version string equals _fwVersion.ToString() supplies one, and
        /// it is cached in _platformID. For example, _fwVersion 11.0 matches a platform whose
        /// Version is "11.0" but not one whose Version is "11.0.0". SelectSystemTool runs on every
        /// get, and callers read Path and Command through separate gets.
        /// </summary>
        private PlatfromDefinitions.SystemTool MeInfoTool
        {
            get
            {
                if (string.IsNullOrEmpty(_platformID))
                {
                    var platform = SupportedPlatformsConfigurations.Instance.SupportedPlatforms.FirstOrDefault(s => s.Version.Equals(_fwVersion.ToString()));

                    if (platform != null)
                        _platformID = platform.ID;
                }


                _debugLog.DebugFormat("<-- getMeInfo platformID= {0}", _platformID);
                return PlatfromDefinitions.SupportedPlatformsConfigurations.Instance.SelectSystemTool(SystemToolType.MEInfo.ToString(), _platformID.ToString(), "", "");
            }
        }

        /// <summary>
        ///     The WLAN Driver version installed
        /// </summary>
        public string WLANVersion
        {
            get
            {
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.Debug("--> GET WLANVersion");
                }
                // Like the other MEInfo-backed getters, this calls GetMeInfoField for a single
                // label, passes the tool path, command and _osBits64 along, and lets ParseString
                // pull the value out of the returned text.
                var lParser = new ParseString();
                var result = lParser.parseInfoOutput(Utils.MeInfoUtils.GetMeInfoField(WLANDriverVersion, MeInfoTool.Path, MeInfoTool.Command,_osBits64),
                                                     WLANDriverVersion);
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.DebugFormat("<-- GET WLANVersion = {0}", WLANDriverVersion);
                }
                return result;
            }
        }

        public string GetMEInfoLog
        {
            get
            {
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.Debug($"--> Running MEInfo");
                }
                _debugLog.DebugFormat("MeInfoFullPath {0},{1}",
                    MeInfoTool.Path, MeInfoTool.Command);
                // Runs the selected MEInfo executable with no extra arguments and returns its
                // whole output. It passes the same 20000 value that GetMEInfoLogWithCommand uses.
                string getMEInfoLog = Utils.MeInfoUtils.RunMeInfoExecutable(MeInfoTool.Path,MeInfoTool.Command, "",20000);
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.DebugFormat("<-- GET MeInfo Log = {0}", getMEInfoLog);
                }

                return getMEInfoLog;
            }
        }

        /// <summary>
        /// Same run as GetMEInfoLog, except the caller's text goes in as the extra argument. This
        /// is the way to pass MEInfo options beyond the configured Command.
        /// </summary>
        public string GetMEInfoLogWithCommand(string command)
        {
            if (_debugLog.IsDebugEnabled)
            {
                _debugLog.Debug($"--> Running MEInfo");
            }
            _debugLog.DebugFormat("MeInfoFullPath {0},{1}",
                MeInfoTool.Path, MeInfoTool.Command);
            string result = Utils.MeInfoUtils.RunMeInfoExecutable(MeInfoTool.Path,MeInfoTool.Command, command,20000);
            if (_debugLog.IsDebugEnabled)
            {
                _debugLog.DebugFormat("<-- GET MeInfo Log = {0}", result);
            }

            return result;
        }
        /// <summary>
        ///     The Firmware Version (PCH) Running
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                var lParser = new ParseString();
                // The value is returned exactly as the parser yields it and is not converted to a
                // Version.
                var result = lParser.parseInfoOutput(Utils.MeInfoUtils.GetMeInfoField(FWVersionLabel, MeInfoTool.Path, MeInfoTool.Command, _osBits64), FWVersionLabel); 
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.Debug("--> FirmwareVersion()");
                    // MeInfoTool is read again here only for logging, which repeats the tool
                    // selection.
                    _debugLog.DebugFormat("MeInfoFullPath: {0},_osBits64:{1}", MeInfoTool.Path, _osBits64);
                    _debugLog.DebugFormat("<-- FirmwareVersion() = {0}", result);
                }
                return result;
            }
        }

        /// <summary>
        ///     The JEDEC
        /// </summary>
        public List<uint> JEDECList
        {
            get
            {
                var lParser = new ParseString();
                var temp = new List<uint>();
                try
                {
                    string result1 = lParser.parseInfoOutput(Utils.MeInfoUtils.GetMeInfoField(JEDECID1, MeInfoTool.Path, MeInfoTool.Command, _osBits64), JEDECID1);
                    string result2 = lParser.parseInfoOutput(Utils.MeInfoUtils.GetMeInfoField(JEDECID2, MeInfoTool.Path, MeInfoTool.Command, _osBits64), JEDECID2);

                    // The placeholder results Unknown, 0, empty and N/A are skipped, so the list
                    // can hold zero, one or two IDs. Equals runs before the empty check, so a null
                    // result throws and ends up in the catch.
                    if (!(result1.Equals("Unknown")) && (!(result1.Equals("0"))) && (!String.IsNullOrEmpty(result1)) && (!(result1.Equals("N/A"))))
                    {
                        // The text is read as hex through int, so "EF4018" gives 15679512. A value
                        // with the top bit set, such as "FFFFFFFF", parses to a negative int that
                        // Convert.ToUInt32 rejects. Anything longer than eight hex digits
                        // overflows. In either case the catch returns whatever was added before.
                        uint flashJedec1 = Convert.ToUInt32(int.Parse(result1, NumberStyles.HexNumber));
                        temp.Add(flashJedec1);

                    }
                    if (!(result2.Equals("Unknown")) && (!(result2.Equals("0"))) && (!String.IsNullOrEmpty(result2)) && (!(result2.Equals("N/A"))))
                    {
                        uint flashJedec2 = Convert.ToUInt32(int.Parse(result2, NumberStyles.HexNumber));
                        temp.Add(flashJedec2);
                    }

                    return temp;
                }
                catch
                {
                    // Any failure returns the IDs gathered so far instead of throwing.
                    return temp;
                }
            }
        }
        /// <summary>
        /// Reads six 32-bit registers from PCI configuration space at bus 0, device 0x16, function
        /// 0. Each is formatted as a "FW Status Register&lt;n&gt;: 0x&lt;8 hex digits&gt;" line.
        /// Read is given offset / 4, so byte offset 0x40 is passed as 16 and 0x6C as 27.
        /// </summary>
        private string GetFWStatus()
        {

            uint regOffset1 = 0x40;
            uint regOffset2 = 0x48;
            uint regOffset3 = 0x60;
            uint regOffset4 = 0x64;
            uint regOffset5 = 0x68;
            uint regOffset6 = 0x6C;

            string regData = string.Empty;

            try
            {
                // Initialize has to come before the reads. Exit sits in finally so it runs even
                // when initialization or a read throws.
                NalwinWrapper.Initialize();

                uint regVal1 = PciConfigSpace.Read(0, 0x16, 0x00, regOffset1 / 4);
                uint regVal2 = PciConfigSpace.Read(0, 0x16, 0x00, regOffset2 / 4);
                uint regVal3 = PciConfigSpace.Read(0, 0x16, 0x00, regOffset3 / 4);
                uint regVal4 = PciConfigSpace.Read(0, 0x16, 0x00, regOffset4 / 4);
                uint regVal5 = PciConfigSpace.Read(0, 0x16, 0x00, regOffset5 / 4);
                uint regVal6 = PciConfigSpace.Read(0, 0x16, 0x00, regOffset6 / 4);

                regData = "FW Status Register1: " + $"0x{regVal1:X8}" + "\n"
                            + "FW Status Register2: " + $"0x{regVal2:X8}" + "\n"
                            + "FW Status Register3: " + $"0x{regVal3:X8}" + "\n"
                            + "FW Status Register4: " + $"0x{regVal4:X8}" + "\n"
                            + "FW Status Register5: " + $"0x{regVal5:X8}" + "\n"
                            + "FW Status Register6: " + $"0x{regVal6:X8}" + "\n";

            }
            catch (Exception ex)
            {
                if (_debugLog.IsDebugEnabled)
                {
                    // On failure the error is only logged at debug level and an empty string is
                    // returned, which FirmwareStatus turns into an empty result.
                    _debugLog.DebugFormat("Trying to get FWSTS: {0}", ex.Message);
                }
                regData = string.Empty;

            }
            finally
            {
                NalwinWrapper.Exit();
            }

            return regData;
        }
        /// <summary>
        /// Gets the SKU of the local system.
        /// </summary>
        /// <returns></returns>
        public uint Sku
        {
            get
            {
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.Debug("--> Sku");
                }
                var lParser = new ParseString();
                var result = lParser.parseInfoOutput(Utils.MeInfoUtils.GetMeInfoField(STR_FWCapabilities, MeInfoTool.Path, MeInfoTool.Command, _osBits64), STR_FWCapabilities);
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.DebugFormat("<-- Sku = {0}", result);
                }
                // Text that is not a decimal number, such as N/A or a hex value, makes uint.Parse
                // throw FormatException to the caller.
                return uint.Parse(result);
            }
        }

        /// <summary>
        /// Calls GetPID on OOB_Service in root\Intel_ME and returns the return code unchanged. pid
        /// is filled only when that code is 0 and is null otherwise. Exceptions from CallWmiMethod
        /// are not caught here.
        /// </summary>
        public uint GetPid(out string pid)
        {
            ManagementBaseObject outParams;
            var retVal = CallWmiMethod(OobServiceName, GetPidMethodName, out outParams);
            if (retVal==0)
            {
                pid = outParams[PidFieldName].ToString();
                return retVal;
            }
            pid = null;
            return retVal;
        }

        /// <summary>
        /// Reads the provisioning state over HECI and casts it straight to ProvisioningState. The
        /// method returns 0 in both outcomes. A failure shows only as state None plus a debug log
        /// of the stack trace.
        /// </summary>
        public uint GetProvisioningState(out ProvisioningState state)
        {
            try
            {
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.Debug("--> GetProvisioningState()");
                }
                var res = HeciHostIF.GetConfigurationInfo();
                state = (ProvisioningState) res.ProvisioningState;
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.DebugFormat("<-- GetProvisioningState() = {0}", state);
                }
                return 0;
            }
            catch (Exception ex)
            {
                _debugLog.DebugFormat("<-- GetProvisioningState() = {0}", ex.StackTrace);
                state = ProvisioningState.None;
                return 0;
            }
        }

        /// <summary>
        /// Returns 0 with the FQDN decoded as ASCII from the whole reply buffer. Returns 1 with an
        /// empty string when the HECI call or the decoding throws.
        /// </summary>
        public uint GetFqdn(out string fqdn)
        {
            try
            {
                var fqdnResponse = HeciHostIF.CS_GetFQDN();
                fqdn = Encoding.ASCII.GetString(fqdnResponse.FQDN.Buffer);
                return 0;
            }
            catch (Exception)
            {
                fqdn = "";
                return 1;
            }
        }

        /// <summary>
        /// Passes straight through to the HECI firmware-update info request. Exceptions are not
        /// caught.
        /// </summary>
        public FWU_GET_INFO_MSG_REPLY GetInfoMsgReply()
        {
            return HeciHostIF.FWU_GetInfoMsgReply(); 
        }

        /// <summary>
        ///     The LMS Version Installed
        /// </summary>
        public string LmsVersion
        {
            get
            {
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.Debug("--> GET LmsVersion");
                }
                // There is no try block here, so a missing LMS registry entry or image file throws
                // out of the getter, unlike UnsVersion.
                var fVersionInfo = GetServiceExeInformation(STR_LMS);
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.DebugFormat("<-- GET LmsVersion = {0}", fVersionInfo.FileVersion);
                }
                return fVersionInfo.FileVersion;
            }
        }

        /// <summary>
        ///     The Uns version installed
        /// </summary>
        public string UnsVersion
        {
            get
            {
                try
                {
                    if (_debugLog.IsDebugEnabled)
                    {
                        _debugLog.Debug("--> GET UnsVersion");
                    }
                    var fileVersionInfo = GetServiceExeInformation("UNS");
                    if (_debugLog.IsDebugEnabled)
                    {
                        _debugLog.DebugFormat("<-- GET UnsVersion = {0}", fileVersionInfo.FileVersion);
                    }
                    return fileVersionInfo.FileVersion;
                }
                catch (Exception ex)
                {
                    // Any failure, including a missing UNS service entry, yields an empty string.
                    // The message is logged at error level, and the stack trace only when debug is
                    // also enabled.
                    if (_debugLog.IsErrorEnabled)
                    {
                        _debugLog.ErrorFormat("Error: {0}, {1}", ex.Message, ex.Source);
                        if (_debugLog.IsDebugEnabled)
                        {
                            _debugLog.DebugFormat("StackTrace: {0}", ex.StackTrace);
                        }
                    }
                    return String.Empty;
                }
            }
        }

        /// <summary>
        ///     The BiosExtension Version (BIOS EXT) Running
        /// </summary>
        public string BiosExtensionVersion
        {
            get
            {
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.Debug("--> MEBxVersion()");
                }
                var lParser = new ParseString();
                // Read from the MEBx Version line of the MEInfo output.
                var result = lParser.parseInfoOutput(Utils.MeInfoUtils.GetMeInfoField(STR_MEBxVersion, MeInfoTool.Path, MeInfoTool.Command, _osBits64), STR_MEBxVersion);
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.DebugFormat("<-- MEBxVersion() = {0}", result);
                }
                return result;
            }
        }

        /// <summary>
        ///     The NFC FW Version on Infineon_SLM75 NFC
        /// </summary>
        public string NfcFwVersion
        {
            get
            {
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.Debug("--> NFC FW Version");
                }
                var lParser = new ParseString();
                // Each NFC getter makes its own GetMeInfoField call for its own label, so reading
                // all three makes three calls.
                var result = lParser.parseInfoOutput(Utils.MeInfoUtils.GetMeInfoField(NfcFwVersionLabel, MeInfoTool.Path, MeInfoTool.Command, _osBits64), NfcFwVersionLabel);
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.DebugFormat("<-- NFC FW Version = {0}", result);
                }
                return result;
            }
        }

        /// <summary>
        ///     The NFC Loader Version on Infineon_SLM75 NFC
        /// </summary>
        public string NfcLoaderVersion
        {
            get
            {
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.Debug("--> NFC Loader Version");
                }
                var lParser = new ParseString();
                var result = lParser.parseInfoOutput(Utils.MeInfoUtils.GetMeInfoField(NfcLoaderVersionLabel, MeInfoTool.Path, MeInfoTool.Command, _osBits64), NfcLoaderVersionLabel);
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.DebugFormat("<-- NFC Loader Version = {0}", result);
                }
                return result;
            }
        }

        /// <summary>
        ///     The NFC Radio Installed on the platform
        /// </summary>
        public string NfcRadioType
        {
            get
            {
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.Debug("--> NFC Radio Type");
                }
                var lParser = new ParseString();
                var result = lParser.parseInfoOutput(Utils.MeInfoUtils.GetMeInfoField(NfcRadioTypeLabel, MeInfoTool.Path, MeInfoTool.Command, _osBits64), NfcRadioTypeLabel);
                if (_debugLog.IsDebugEnabled)
                {
                    _debugLog.DebugFormat("<-- NFC Radio Type = {0}", result);
                }
                return result;
            }
        }

        /// <summary>
        /// Every image method builds a fresh FWUpdate from the current _fwVersion.
        /// UpdateFirmwareVersion therefore has to be called first if anything other than the
        /// default version is wanted.
        /// </summary>
        public string GetFWVersionOfImageFile(string imagePath)
        {
            var lFwUpdate = new FWUpdate(_fwVersion);
            return lFwUpdate.GetFWVersionOfImageFile(imagePath);
        }

        public void SaveCurrentImageToFile(string savingImageFullpath)
        {
            var lFwUpdate = new FWUpdate(_fwVersion);
            // The current flash image is written to the given path using the same version-specific
            // helper.
            lFwUpdate.SaveImageWithFWUpdate(savingImageFullpath);
        }

        public void FWUpdate(string inputImageFullPath)
        {
            var lFwUpdate = new FWUpdate(_fwVersion);
            // The image at the given path is handed to the helper built for the current
            // _fwVersion.
            lFwUpdate.FWUpdateWithFWUpdate(inputImageFullPath);
        }

        /// <summary>
        /// Runs PETSEnableWrapper.cmd from Extensions\HostConfiguration under the application base.
        /// Its standard output and error are captured and then dropped, so the tool's result is not
        /// reported. For example, the user ab"c is passed as "ab""c". A null user or password
        /// throws at Replace.
        /// </summary>
        public void RunSutConfigurationTool(string user, string pwd)
        {
            using (var lCmdProcess = new Utils.CMD())
            {
                string stdOut;
                string stdErr;
                string toolpath = AppConfig.GetAbsolutePath(@".\Extensions\HostConfiguration\");
                // Each argument is quoted, its quotes doubled, so spaces and command characters stay in it.
                lCmdProcess.RunCommandLine(toolpath,
                    "PETSEnableWrapper.cmd",
                    "\"" + user.Replace("\"", "\"\"") + "\" \"" + pwd.Replace("\"", "\"\"") + "\"",
                    null,
                    out stdOut,
                    out stdErr);
            }
        }


        /// <summary>
        ///     The Agent Tool version
        /// </summary>
        public string AgentVersion
        {
            get
            {
                return AssemblyVersionAndPath.GetVersion();
            }
        }

        public string AgentPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>
        /// This methods is used to set the Target Platform Size
        /// </summary>
        /// <param name="platformSize"></param>
        public void UpdatePlatformSize(PlatformSize platformSize)
        {
            _PlatformSize = platformSize;
        }

  
        /// <summary>
        /// Requires LMS to be installed and running, and starts it with a 100-second wait when it
        /// is stopped. It then connects to AMT at ip with the given credentials and any
        /// authentication method. The current power package is read first and written back paired
        /// with the given minutes.
        /// </summary>
        public void SetMeTimeout(uint minutes, string username, string password, string ip)
        {
            var strServiceName = STR_LMS;
            if (!ServiceManagment.ServiceExists(strServiceName))
            {
                throw new Exception("LMS service is not installed on the SUT");
            }
            if (ServiceManagment.GetServiceStatus(strServiceName) != ServiceControllerStatus.Running)
            {
                var timeout = new TimeSpan(0, 0, 100);
                if (!ServiceManagment.StartService(strServiceName, timeout))
                {
                    throw new Exception(
                      "Unable to start LMS service on the SUT, please make sure LMS service is installed and running. You can try to restart the SUT to fix the problem"
                      );
                }
            }
            // The connection is disposed when the block ends, including when the get or set
            // throws.
            using (IAMTInstance conn = AMTInstanceFactory.CreateEX(new ConnectionInfoEX(ip, username, password, false, String.Empty, ConnectionInfoEX.AuthMethod.Any)))
            {
                LegacyPowerPackageDetails pkg = conn.PowerPackages.GetPowerPackage();

                SupportedSetPowerPackage powerPackage = pkg.PowerPackage;
                var pkgdetails = new PowerPackageDetails(minutes, powerPackage);
                conn.PowerPackages.SetPowerPackage(pkgdetails);
            }
        }

        /// <summary>
        /// Uses ServiceController directly instead of ServiceManagment. A stopped LMS is started
        /// and waited on for up to 100 seconds, and WaitForStatus throws a timeout exception if
        /// Running is not reached in that time. An LMS that is already running is not touched. The
        /// result is the InactivityTimeout of the current power package, read over an AMT
        /// connection.
        /// </summary>
        public uint GetMeTimeout(string username, string password, string ip)
        {
            using (var serviceController = new ServiceController(STR_LMS))
            {
                var isRunning = serviceController.Status == ServiceControllerStatus.Running;
                if (!isRunning)
                {
                    serviceController.Start();
                    var timeout = new TimeSpan(0, 0, 100);
                    serviceController.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    isRunning = serviceController.Status == ServiceControllerStatus.Running;
                }
                uint timeOutValue = 0;
                if (isRunning)
                {
                    using (IAMTInstance amt = AMTInstanceFactory.CreateEX(new ConnectionInfoEX(ip, username, password, false, String.Empty, ConnectionInfoEX.AuthMethod.Any)))
                    {
                        timeOutValue = amt.PowerPackages.GetPowerPackage().InactivityTimeout;
                        return timeOutValue;
                    }
                }
                else
                {
                    throw new Exception("LMS service is not running");
                }

            }
        }

        #endregion

        #region RFAdmin
        /// <summary>
        ///     The WLAN Micro Code Mismatch Flag
        /// </summary>
        public string WirelessMicroCodeMismatch
        {
            get
            {
                var lParser = new ParseString();
                // The mismatch flag is returned as the text MEInfo prints, not as a bool.
                return
                    lParser.parseInfoOutput(Utils.MeInfoUtils.GetMeInfoField(MCodeMismatchLabel, MeInfoTool.Path, MeInfoTool.Command, _osBits64), MCodeMismatchLabel);
            }
        }

        /// <summary>
        ///     The WLAN Micro Code Config ID Installed
        /// </summary>
        public string WirelessMCodeConfigIDInstalled
        {
            get
            {
                var lParser = new ParseString();
                // Installed and Required are read through separate GetMeInfoField calls, so
                // comparing them takes two calls.
                var result = lParser.parseInfoOutput(Utils.MeInfoUtils.GetMeInfoField(MCodeInstalledLabel, MeInfoTool.Path, MeInfoTool.Command, _osBits64), MCodeInstalledLabel);
                return result;
            }
        }

        /// <summary>
        ///     The WLAN Micro Code Config ID Required
        /// </summary>
        public string WirelessMCodeConfigIDRequired
        {
            get
            {
                var lParser = new ParseString();
                var result = lParser.parseInfoOutput(Utils.MeInfoUtils.GetMeInfoField(MCodeRequiredLabel, MeInfoTool.Path, MeInfoTool.Command, _osBits64), MCodeRequiredLabel);
                return result;
            }
        }

        /// <summary>
        ///     The WLAN in Firmware Flag
        /// </summary>
        public string WirelessInFirmware
        {
            get
            {
                var lParser = new ParseString();
                // Like the other wireless flags, this is returned as the parsed string with no
                // conversion to bool.
                var result = lParser.parseInfoOutput(Utils.MeInfoUtils.GetMeInfoField(FirmwareWLANLabel, MeInfoTool.Path, MeInfoTool.Command, _osBits64), FirmwareWLANLabel);
                return result;
            }
        }

        /// <summary>
        ///     The WLAN in Hardware Flag
        /// </summary>
        public string WirelessInHardware
        {
            get
            {
                var lParser = new ParseString();
                var result = lParser.parseInfoOutput(Utils.MeInfoUtils.GetMeInfoField(HardwareWLANLabel, MeInfoTool.Path, MeInfoTool.Command, _osBits64), HardwareWLANLabel);
                return result;
            }
        }
        #endregion

        #region SUTConfig
        /// <summary>
        ///     The Firmware Status Register
        /// </summary>
        public string FirmwareStatus
        {
            get
            {
                var lParser = new ParseString();
                // GetFWStatus returns the six register lines, or an empty string on failure.
                var fwsts = GetFWStatus();
                var result = new StringBuilder();
                int counter = 1;
                // The counter starts at 1 to match the numbering GetFWStatus writes.
                string currFwsts = lParser.parseInfoOutput(fwsts,
                    FirmwareStatusLabel + counter.ToString(CultureInfo.InvariantCulture));
                // Stops at the first number whose parsed value is empty or N/A, so an empty
                // register dump gives an empty string. Each hit is appended as FWSTS, the number
                // and the parsed value. For example, the FW Status Register1 line becomes FWSTS1
                // followed by its parsed text.
                while (!String.IsNullOrEmpty(currFwsts) && currFwsts != "N/A")
                {
                    result.AppendFormat("FWSTS{0}{1}\n", counter, currFwsts);
                    counter++;
                    currFwsts = lParser.parseInfoOutput(fwsts,
                        FirmwareStatusLabel + counter.ToString(CultureInfo.InvariantCulture));
                }

                return result.ToString();
            }
        }

        public string SysScopeVersion
        {
            get
            {
                var sysScope = new SysScope();
                // A new SysScope is created on every read, and its FileVersion is returned as is.
                return sysScope.FileVersion;
            }
        }

        public void UpdatePlatformVersion(PlatformVersion platformVersion)
        {
            // The MEInfo tool is looked up by the platform whose APSPlatformId is this version.
            var platform = SupportedPlatformsConfigurations.Instance.SupportedPlatforms.FirstOrDefault(s => s.APSPlatformVersion.Equals(platformVersion.ToString()));
            // No match leaves _platformID as it was. A match fixes the ID, so later MeInfoTool
            // reads stop deriving it from _fwVersion.
            if (platform != null)
                _platformID = platform.ID;
        }

        /// <summary>
        /// Opens an AMT connection and switches the Wi-Fi link policy from the disabled value to
        /// available-in-S0. Any other current policy is left alone, so once the switch has
        /// succeeded, calling this again does nothing.
        /// </summary>
        public void SetLinkPolicyAvailableInS0(ConnectionInfoEX conn)
        {
            using (var amt = AMTInstanceFactory.CreateEX(conn))
            {
                if (amt.Config.Wireless.GetWiFiLinkPolicy() == WiFiLinkPolicyDisabled)
                {
                    amt.Config.Wireless.SetWiFiLinkPolicy(WiFiLinkPolicyAvailableInS0);
                }
            }
        }

        /// <summary>
        /// Get number of Local Disk devices
        /// </summary>
        /// <returns>
        /// Number of drives found
        /// </returns>
        public int DeviceNumber
        {
            get
            {
                // GetDrives lists every logical drive the OS reports, including removable, optical
                // and network drives, not just local fixed disks.
                return DriveInfo.GetDrives().Length;
            }
        }
        #endregion

        /// <summary>
        /// Runs PowerShell from System32\WindowsPowerShell\v1.0 twice. Non-empty output for
        /// Win32_Battery DesignVoltage counts as a battery being present. The second query's
        /// EstimatedChargeRemaining must then parse as an int; for example, "87" with its line
        /// break gives 87. A machine reporting two batteries prints two lines, which does not
        /// parse. Returns -1 when no battery is seen or the charge cannot be read. Exceptions are
        /// logged and rethrown.
        /// </summary>
        public int CheckBatteryCharge()
        {
            int batteryCharge = 0;
            string stdOut = string.Empty;
            string stdErr = string.Empty;
            string toolpath = Path.Combine(Path.GetFullPath(Environment.SystemDirectory.ToString()), @"WindowsPowerShell\v1.0");
            try
            {
                using (var lCmdProcess = new CMD())
                {
                        if (lCmdProcess.RunCommandLine(toolpath, @"powershell.exe", "(get-wmiobject win32_battery).DesignVoltage", out stdOut, out stdErr) && !string.IsNullOrEmpty(stdOut))
                        {
                            if (lCmdProcess.RunCommandLine(toolpath, @"powershell.exe", "(get-wmiobject win32_battery).EstimatedChargeRemaining", out stdOut, out stdErr) && int.TryParse(stdOut, out batteryCharge))
                            {
                                _debugLog.DebugFormat("Battery charge: {0}", batteryCharge);
                            }
                            else
                            {
                                _debugLog.DebugFormat("Error while getting Battery charge: {0}", stdErr);
                                batteryCharge = -1;
                            }
                        }
                        else
                        {
                            batteryCharge = -1;
                            _debugLog.DebugFormat("No physical battery detected");
                        }
                        return batteryCharge;
                    }
                
            }
            catch (Exception ex)
            {
                _debugLog.Error(ex.Message, ex);
                throw;
            }
        }


        /// <summary>
        /// Gets the device status desc.
        /// </summary>
        /// <param name="code">The code.</param>
        /// <returns></returns>
        private string GetDeviceStatusDescription(int code)
        {
            // Takes the first configured status entry with this code. An unknown code gives an
            // empty string, which makes GetPlatformDevices print only the numeric code.
            var result = PlatformDevicesStatusCode.Instance.StatusCodes.Where(r => r.Code == code).FirstOrDefault();
            if (result != null)
            {
                return result.Description;
            }
            else
            {
                return string.Empty;
            }
        }



        /// <summary>
        /// Lists PnP devices whose ConfigManagerErrorCode is non-zero and reports each one whose
        /// code is not in statusCodes, a comma-separated list of codes to accept. Returns true when
        /// at least one device is reported, and sets message to the report, which is empty when
        /// none are. For example, with statusCodes "22,28" a device with code 22 is skipped. One
        /// with code 10 appears as "Name, Error: description (ErrorCode: 10).", or without a
        /// configured description as "Name, ErrorCode: 10.".
        /// </summary>
        public bool GetPlatformDevices(ref string message, string statusCodes)
        {
            var isFailed = false;
            StringBuilder result = new StringBuilder();

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity WHERE ConfigManagerErrorCode <> 0"))
            {
                foreach (ManagementObject mo in searcher.Get())
                {

                    string description = Convert.ToString(mo["Description"]);
                    string caption = Convert.ToString(mo["Caption"]);
                    string name = Convert.ToString(mo["Name"]);
                    /* Property - ConfigManagerErrorCode
                    * 0 : This device is working properly
                    * 1 : This device is not configured correctly
                    * 2 : Windows cannot load the driver for this device
                    * 3 : The driver for this device might be corrupted, or your system may be running low on memory or other resources
                    * 4 : This device is not working properly. One of its drivers or your registry might be corrupted
                    * 5 : The driver for this device needs a resource that Windows cannot manage
                    * 6 : The boot configuration for this device conflicts with other devices
                    * 7 : Cannot filter
                    * 8 : The driver loader for the device is missing
                    * 9 : This device is not working properly because the controlling firmware is reporting the resources for the device incorrectly
                    * 10: This device cannot start
                    * 11: This device failed
                    * 12: This device cannot find enough free resources to use
                    * 13: Windows cannot verify this device's resources
                    * 14: This device cannot work properly until you restart your computer
                    * 15: This device is not working properly because there is probably a re-enumeration problem
                    * 16: Windows cannot identify all the resources this device uses
                    * 17: This device is asking for an unknown resource type
                    * 18: Reinstall the drivers for this device
                    * 19: Failure using the VxD loader
                    * 20: Your registry might be corrupted
                    * 21: System failure: Try changing the driver for this device. If that does not work, see your hardware documentation. Windows is removing this device
                    * 22: This device is disabled
                    * 23: System failure: Try changing the driver for this device. If that doesn't work, see your hardware documentation
                    * 24: This device is not present, is not working properly, or does not have all its drivers installed
                    * 25: Windows is still setting up this device
                    * 26: Windows is still setting up this device
                    * 27: This device does not have valid log configuration
                    * 28: The drivers for this device are not installed
                    * 29: This device is disabled because the firmware that came with your computer did not give it the resources it needs
                    * 30: This device is using an Interrupt Request (IRQ) resource that another device is using
                    * 31: This device is not working properly because Windows cannot load the drivers required for this device
                    */
                    int error = Convert.ToInt32(mo["ConfigManagerErrorCode"]);
                    string status = Convert.ToString(mo["Status"]);
                    List<string> codes = new List<string>();
                    // Codes are compared as exact strings, so spaces matter: "22, 28" splits into
                    // " 28", which does not match code 28. A null or empty list accepts no codes,
                    // so every listed device is reported.
                    if (!string.IsNullOrEmpty(statusCodes))
                        codes = statusCodes.Split(',').ToList();

                    //exclude accepted error codes
                    if (!codes.Contains(error.ToString()))
                    {
                        isFailed = true;
                        var errorDescription = GetDeviceStatusDescription(error);
                        // Devices without a Name are reported as Unknown Device.
                        if (string.IsNullOrEmpty(name))
                            name = "Unknown Device";


                        if (string.IsNullOrEmpty(errorDescription))
                        {
                            result.AppendFormat("{0}, ErrorCode: {1}. \n", name, error);
                        }
                        else
                        {
                            result.AppendFormat("{0}, Error: {1} (ErrorCode: {2}). \n", name, errorDescription, error);
                        }
                    }
                }
            }
            message = result.ToString();
            return isFailed;
        }


        public LowPowerPolicy GetPowerSettingsConfiguration(out PowerSource powerSource, string platformName, PlatformType platformType)
        {
            powerSource = PowerSource.AC;
            // powerSource is first assigned by the SUTInfoEntity constructor and then overwritten
            // by GetPowerSettings, so the caller sees the value from that second call.
            var sut = new SUTInfoEntity(out powerSource);
            return sut.GetPowerSettings(out powerSource, platformName, platformType);
        }

        public string GetMEInfoLabelValue(string command, string label)
        {
            _debugLog.DebugFormat("Starting GetMEInfoLabelValue() , command ={0},label= {1}",
                command, label);
            _debugLog.DebugFormat("_meInfoPath = {0}", _meInfoPath);
            _debugLog.DebugFormat("_fwVersion = {0}", _fwVersion);
            _debugLog.DebugFormat("_os bits = {0}", _osBits64);

            var lParser = new ParseString();
            // This is the general form of the label getters: any label, given exactly as MEInfo
            // prints it, is looked up and parsed the same way.
            var result = lParser.parseInfoOutput(Utils.MeInfoUtils.GetMeInfoField(label, MeInfoTool.Path, MeInfoTool.Command, _osBits64), label);
            _debugLog.DebugFormat("lblVal= {0}", result);
            _debugLog.DebugFormat("End of GetMEInfoLabelValue()");
            return result;
        }

        /// <summary>
        /// Follows the same flow as GetPid for any class, method and output field in root\Intel_ME.
        /// wmiValue is read from fieldName only when the return code is 0 and is null otherwise. A
        /// null field value on success throws.
        /// </summary>
        public uint GetWMIValue(String mofClass, string method, string fieldName, out string wmiValue)
        {
            ManagementBaseObject outParams;
            var retVal = CallWmiMethod(mofClass, method, out outParams);
            if (retVal == 0)
            {
                wmiValue = outParams[fieldName].ToString();
                return retVal;
            }
            wmiValue = null;
            return retVal;
        }

        /// <summary>
        /// Returns a value indicating whether connection to system after it returned from g3/s5 can be inferred from EcrState and EcrCause register only.
        /// Not relevant for systems which are connected to the power cord with a battery. 
        /// </summary>
        /// <returns></returns>
        public bool GetStateAfterG3(uint registerValue, uint offset, uint bit)
        {
            // This method and GetValueFromMemory both pass their arguments unchanged to
            // SUTInfoEntity.ReadFromMemory, so they give the same result for the same input.
            return SUTInfoEntity.ReadFromMemory(registerValue, offset, bit);

        }

        public bool GetValueFromMemory(uint registerValue, uint offset, uint bit)
        {
            return SUTInfoEntity.ReadFromMemory(registerValue, offset, bit);
        }
        #region APS_Provisioning

        /// <summary>
        /// CSME ARB, Does not support Legacy
        /// Get CONFIGURATION_INFO. Returns HECI reply (ProvisioningState, CurrentControlMode ...
        /// CurrentControlMode: 0 = PreProvisioning, 1 = Legacy, 2 = Client, 3 = Admin
        /// ProvisioningMode: deprecated, ProvisioningMode=CurrentControlMode
        /// </summary>
        public GET_CONFIGURATION_INFO_RESPONSE GetConfigurationInfo()
        {

            // Exceptions from the HECI call are not caught here, unlike GetProvisioningState,
            // which reads the same reply.
            return HeciHostIF.GetConfigurationInfo();
        }

        /// <summary>
        /// Get GET_CONTROL_MODE. Returns current Amt ControlMode :  0 - Unprovisioned, 1 - tlsPsk , 2 - tlsPki
        /// </summary>
        public GET_CONTROL_MODE_RESPONSE GetControlMode()
        {

            return HeciHostIF.GetControlMode();
        }


        #endregion
    }

}
