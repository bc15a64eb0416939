/*
 * WCF contract named RegistryHandler for reading, writing and checking registry entries on the
 * service side. Read and write calls return error text through an out errorMessage, and values are
 * passed as object.
 */
using System.ServiceModel;


namespace Utils.RegistryHandler
{
    /// <summary>
    /// Service for handling registry read and write use.
    /// </summary>
    [ServiceContract(Namespace = "http://namespaces.pets.example")]
    [ContractServiceName(ServiceName = "RegistryHandler")]
    public interface IRegistry
    {
        [OperationContract]
        string GetValueFromRegistry(string entryPath, string stringKey, out string errorMessage);

        [OperationContract]
        bool SetValueAtRegistry(string registryEntryPath, string keyNameUnderEntry, object expectedValue, out string errorMessage);

        /// <summary>
        /// Unlike SetValueAtRegistry, this call passes the value kind as a string rather than as a
        /// RegistryValueKind value.
        /// </summary>
        [OperationContract]
        bool SetValueAtRegistryWithValueKind(string registryEntryPath, string keyNameUnderEntry, object expectedValue, string registryValueKind, out string errorMessage);

        [OperationContract]
        bool CheckIfEntryExistAtRegistry(string entryPath);       
    }
}
