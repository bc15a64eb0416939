using System.ServiceModel;

namespace Utils
{
    /// <summary>
    /// Service for handling actions such as cancel, pause and etc.
    /// </summary>
    [ServiceContract(Namespace = "http://namespaces.pets.example")]
    [ContractServiceName(ServiceName = "StartStopManagment")]
    public interface IStartStop
    {
        /// <summary>
        /// Sends request to cancel launched program in a safe manner.
        /// </summary>
        [OperationContract]
        void AbortRequest();

        /// <summary>
        /// Sends request to pause run.
        /// </summary>
        [OperationContract]
        void PauseRequest();
    }
}
