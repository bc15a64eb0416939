using System.ServiceModel;
using System;
using System.Runtime.Remoting.Messaging;
using APSCommon.General;

namespace Utils.TxeInfo
{
    /// <summary>
    /// Mirrors part of IMeInfo under its own service name, TxeRemoteInfo, and must stay in step
    /// with TXEInfoServiceName.
    /// </summary>
    [ServiceContract(Namespace = "http://namespaces.pets.example")]
    [ContractServiceName(ServiceName = "TxeRemoteInfo")]
    public interface ITxeInfo
    {
        /// <summary>
        /// Each operation repeats the matching IMeInfo signature so callers can handle the two
        /// services alike.
        /// </summary>
        [OperationContract]
        string GetFWVersionOfImageFile(string imagePath);

        /// <summary>
        /// The method will save the SUT image to the local file system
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
        /// The bit width is a string, as in IMeInfo.
        /// </summary>
        [OperationContract]
        void UpdateOsBits(String bits);

        [OperationContract]
        void UpdateFirmwareVersion(System.Version fwVersion);

        /// <summary>
        /// Takes a PlatformVersion value.
        /// </summary>
        [OperationContract]
        void UpdatePlatformVersion(PlatformVersion platformVersion);

        #region WMI
        /// <summary>
        /// Getter-only operations; WCF exposes them as get_ operations.
        /// </summary>
        String FirmwareVersion { [OperationContract] get; }

        /// <summary>
        /// Raw SKU bits; SkuFlags names them.
        /// </summary>
        UInt32 Sku { [OperationContract] get; }
        
        String NfcFwVersion { [OperationContract] get; }

        string BiosExtensionVersion { [OperationContract] get; }
        #endregion

        /// <summary>
        /// Agent details are outside the WMI region.
        /// </summary>
        string AgentVersion { [OperationContract] get; }

        string AgentPath { [OperationContract] get; }

        string FirmwareStatus { [OperationContract] get; }

        #region Battery

        /// <summary>
        /// OneWay here is the remoting attribute; this is still request-reply because it returns a
        /// value.
        /// </summary>
        [OperationContract]
        [OneWay]
        int CheckBatteryCharge();

        /// <summary>
        /// The ref message is returned to the caller.
        /// </summary>
        [OperationContract]
        [OneWay]
        bool GetPlatformDevices(ref string message, string statusCodes);

        #endregion
    }
}
