/*
 * WCF contract named OSUtilities for OS-level queries and actions on the agent: WLAN driver
 * version, setting the agent clock from the console's time zone and time, creating and reading
 * text files, SysScope checks, OS info, last boot time and EC firmware version.
 */
using System;
using System.ServiceModel;


namespace Utils.OSUtilities
{
    /// <summary>
    /// Service for handling OS operations.
    /// </summary>
    [ServiceContract(Namespace = "http://namespaces.pets.example")]
    [ContractServiceName(ServiceName = "OSUtilities")]
    public interface IOSUtilities
    {
        [OperationContract]
        Version GetWLANDriverVersion();

        /// <summary>
        /// The zone comes as a string and the moment as a separate DateTime.
        /// </summary>
        [OperationContract]
        void SetLocalAgentTime(string consoleTimeZone, DateTime consoleDateTime);
                      
        [OperationContract]
        string ReadAndCloseTXTFile(string path);

        [OperationContract]
        string CreateAndOpenTXTFile();

        [OperationContract]
        string CheckSysScopeAvailablity();

        [OperationContract]
        string GetSysScopeInfo();

        [OperationContract]
        OSInfo GetOSInfo();

        /// <summary>
        /// Read-only over the contract, because only the getter carries OperationContract; the same
        /// holds for ECFWVersion.
        /// </summary>
        DateTime LastBootTime
        {
            [OperationContract]
            get;
        }

        string ECFWVersion
        {
            [OperationContract]
            get;
        }
    }
}
