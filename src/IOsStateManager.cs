/*
 * WCF contract for changing the OS power state. S3, S4, S5, Reset, SwitchState and
 * setHostWakeOnLan are one-way, so the caller gets no reply or fault back. isSetWakeOnLanSucceed
 * is the only request-reply call, so it is how a Wake-on-LAN setting can be read back.
 */
using System.ServiceModel;
namespace Utils
{
    /// <summary>
    /// Service for handling operation
    /// Sleep/Hibrenate/Shutdown/Reset
    /// </summary>
    [ServiceContract]
    [ContractServiceName(ServiceName = "PowerManagment")]
    public interface IOsStateManager
    {
        [OperationContract(IsOneWay = true)]
        void S3();

        [OperationContract(IsOneWay = true)]
        void S4();

        [OperationContract(IsOneWay = true)]
        void S5();

        [OperationContract(IsOneWay = true)]
        void Reset();

        [OperationContract(IsOneWay = true)]
        void SwitchState(int stateX);

        [OperationContract(IsOneWay = true)]
        void setHostWakeOnLan(bool enable);

        [OperationContract]
        bool isSetWakeOnLanSucceed();
    }
}
