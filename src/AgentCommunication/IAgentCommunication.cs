using System.ServiceModel;

namespace Utils.AgentCommunication
{
    /// <summary>
    /// Service for communicating with agent and print his version.
    /// </summary>
    [ServiceContract(Namespace = "http://namespaces.pets.example")]
    [ContractServiceName(ServiceName = "AgentCommunication")]
    public interface IAgentCommunication
    {
        /// <summary>
        /// Only the getter is a remote operation.
        /// </summary>
        string ActiveAgentVersion { [OperationContract] get; }      
    }
}  
