/*
 * WCF contract with one request-reply IsAlive call, which returns only after the service answers.
 */
using System.ServiceModel;

namespace Utils
{
    [ServiceContract(Namespace = "http://namespaces.pets.example")]
    public interface IValidable
    {
        [OperationContract]
        void IsAlive();
    }
}
