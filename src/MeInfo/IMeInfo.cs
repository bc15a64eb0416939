/*
 * WCF contract named MeRemoteInfo covering the SUT's firmware side: reading and saving images and
 * updating firmware, the ME timeout, pushing platform details, version and status properties, WMI
 * lookups, and register and power queries. It also defines SkuFlags, a uint bit set that names the
 * bits of Sku, and ProvisioningState, a byte-backed enum. Several queries return a uint and pass
 * their real result through an out parameter.
 */
using System.ServiceModel;
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using APSCommon.General;
using Intel.Manageability;
using PetsPowerDataStructure;
using PowerDataStructure;
using vProSystemAccessLib.FWUMessages;
using vProSystemAccessLib.AMTHIMessages;

namespace Utils.MeInfo
{
    [ServiceContract(Namespace = "http://namespaces.pets.example")]
    [ContractServiceName(ServiceName = "MeRemoteInfo")]
    public interface IMeInfo
    {
        [OperationContract]
        string GetFWVersionOfImageFile(string imagePath);

        /// <summary>
        /// The method will SUT image file and save it to local file system
        /// </summary>
        /// <param name="savingImageFullpath">The target image file full path</param>
        [OperationContract]
        void SaveCurrentImageToFile(string savingImageFullpath);

        /// <summary>
        /// The method will update FW of the SUT
        /// </summary>
        /// <param name="inputImageFullPath">The source image file full path</param>

        [OperationContract]
        void FWUpdate(string inputImageFullPath);



        /// <summary>
        /// Sets the ME timeout
        /// </summary>
        [OperationContract]
        void SetMeTimeout(uint minutes, String username, String password, String ip);

        /// <summary>
        /// Gets the ME timeout
        /// </summary>
        [OperationContract]
        uint GetMeTimeout(String username, String password, String ip);

        /// <summary>
        /// Runs the SUT configuration tool
        /// </summary>
        [OperationContract]
        void RunSutConfigurationTool(String user, String pwd);

        [OperationContract]
        void UpdateOsBits(String bits);

        [OperationContract]
        void UpdateFirmwareVersion(System.Version fwVersion);

        [OperationContract]
        void UpdatePlatformID(String platformID);

        /// <summary>
        /// PlatformSize is a flags enum, so one call can carry several sizes at once; for example,
        /// Size5Mb | Sba is 5.
        /// </summary>
        [OperationContract]
        void UpdatePlatformSize(PlatformSize platformSize);
        
        [OperationContract]
        void UpdatePlatformVersion(PlatformVersion platformVersion); 
        
        #region WMI
        /// <summary>
        /// In this region only the getters are operations, so none of these values can be set
        /// through the contract.
        /// </summary>
        String FirmwareVersion { [OperationContract] get; }
        
        List<UInt32> JEDECList { [OperationContract] get; }

        String SysScopeVersion { [OperationContract] get; }

        /// <summary>
        /// Sku is a raw UInt32; casting it to SkuFlags names its bits.
        /// </summary>
        UInt32 Sku { [OperationContract] get; }

        /// <summary>
        /// Returns a uint and passes the PID text back through the out parameter;
        /// GetProvisioningState and GetFqdn below have the same shape.
        /// </summary>
        [OperationContract]
        uint GetPid(out string pid);

        String NfcFwVersion { [OperationContract] get; }

        String NfcLoaderVersion { [OperationContract] get; }

        String NfcRadioType { [OperationContract] get; }

        string LmsVersion { [OperationContract] get; }

        string WLANVersion { [OperationContract] get; }

        /// <summary>
        /// A getter with no input; GetMEInfoLogWithCommand below takes the command text as an
        /// argument instead.
        /// </summary>
        String GetMEInfoLog { [OperationContract] get; }

        String UnsVersion { [OperationContract] get; }

        string BiosExtensionVersion { [OperationContract] get; }

        [OperationContract]
        uint GetProvisioningState(out ProvisioningState state);

        [OperationContract]
        uint GetFqdn(out string fqdn);

        #endregion

        string AgentVersion { [OperationContract] get; }

        string AgentPath { [OperationContract] get; }

        string WirelessMicroCodeMismatch { [OperationContract] get; }

        string WirelessInHardware { [OperationContract] get; }

        string WirelessInFirmware { [OperationContract] get; }

        string WirelessMCodeConfigIDRequired { [OperationContract] get; }

        string WirelessMCodeConfigIDInstalled { [OperationContract] get; }

        string FirmwareStatus { [OperationContract] get; }

        int DeviceNumber { [OperationContract] get; }

        [OperationContract]
        [OneWay]
        void SetLinkPolicyAvailableInS0(ConnectionInfoEX conn);

        [OperationContract]
        [OneWay]
        int CheckBatteryCharge();

        /// <summary>
        /// message is passed by ref, so the service can both read the caller's text and replace it.
        /// </summary>
        [OperationContract]
        [OneWay]
        bool GetPlatformDevices(ref string message, string statusCodes);

        /// <summary>
        /// Returns LowPowerPolicy flags and passes the power source back through out. The platform
        /// name and type select what is read, and because the result is a flags set it may combine
        /// several members, with None as 0.
        /// </summary>
        [OperationContract]
        [OneWay]
        LowPowerPolicy GetPowerSettingsConfiguration(out PowerSource powerSource, string platformName, PlatformType platformType);

        [OperationContract]
        string GetMEInfoLabelValue(string command, string label);

        [OperationContract]
        string GetMEInfoLogWithCommand(string command);

        /// <summary>
        /// The class, method and field are all named by string; the call returns a uint and passes
        /// the field's text back in outParams.
        /// </summary>
        [OperationContract]
        uint GetWMIValue(string wmiClass, string method, string fieldName, out string outParams);

        //For getting the DC bits information in S3 G3 states
        [OperationContract]
        bool GetStateAfterG3(uint registerValue, uint offset, uint bit);

        /// <summary>
        /// Takes the same register value, offset and bit arguments as GetStateAfterG3 above and
        /// returns a single bool for that bit.
        /// </summary>
        [OperationContract]
        bool GetValueFromMemory(uint registerValue, uint offset, uint bit);

        /// <summary>
        /// This and the next two calls take no arguments and return reply structures from the
        /// FWUMessages and AMTHIMessages namespaces imported above.
        /// </summary>
        [OperationContract]
        FWU_GET_INFO_MSG_REPLY GetInfoMsgReply();

        [OperationContract]
        GET_CONFIGURATION_INFO_RESPONSE GetConfigurationInfo();

        [OperationContract]
        GET_CONTROL_MODE_RESPONSE GetControlMode();
    }

    /// <summary>
    /// Each named bit is a distinct power of two from 0x1 to 0x80000, so a Sku value can be tested
    /// with HasFlag. For example, 0x4008 holds AMT (0x8) and Corporate (0x4000).
    /// </summary>
    [Flags]
    public enum SkuFlags : uint
    {
        None = 0,
        Reserved1        = 0x1,
        iQST             = 0x2,
        ASF              = 0x4,
        AMT              = 0x8,
        StandardMgmt     = 0x10,
        TPM              = 0x20,
        ATd              = 0x40,
        FingerPrintSensor= 0x80,
        HomeIT           = 0x100,
        MCTP             = 0x200,
        WoX              = 0x400,
        PmcPatch         = 0x800,
        Ve               = 0x1000,
        ATp              = 0x2000,
        Corporate        = 0x4000,
        L3MgmtUpgrade    = 0x8000,
        Reserved2        = 0x10000,
        Reserved3        = 0x20000,
        Reserved4        = 0x40000,
        Reserved5        = 0x80000               
    }

    /// <summary>
    /// Byte-backed. None is 3 rather than 0, so default(ProvisioningState) equals PreProvisioning.
    /// </summary>
    public enum ProvisioningState : byte
    {
        PreProvisioning = 0,
        InProvisioning = 1,
        PostProvisioning = 2,
        None = 3
    }
}
