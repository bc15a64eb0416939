using System.ServiceModel;


namespace Utils
{

    /// <summary>
    /// Service for handling application REMOTE_INTERFACE using in connection with GUI inside PETS network.
    /// </summary>
    [ServiceContract(Namespace = "http://namespaces.pets.example")]
    [ContractServiceName(ServiceName = "UserApplicationsManager")]
    public interface IUserApplicationsManager
    {
        /// <summary>
        /// Maps a session id to the address its GUI application listens on; the bool reports
        /// whether the registration was accepted.
        /// </summary>
        [OperationContract]
        bool Register(int sessionId, string address);

        /// <summary>
        /// The operation name is spelled as it stands; WCF uses it as the action name, so renaming
        /// it breaks existing clients.
        /// </summary>
        [OperationContract]
        bool Unegister(int sessionId);

        [OperationContract]
        string GetApplicationAddress(int sessionId);
    }
}
