/*
 * WCF contract named CMD for running a command line, optionally as another user with an optional
 * timeout. Each call returns a bool and hands back the output and error text through out
 * parameters, and ExitCode is exposed as get and set operations.
 */
using System.ServiceModel;

namespace Utils
{
    [ServiceContract(Namespace = "http://namespaces.pets.example")]
    [ContractServiceName(ServiceName = "CMD")]

    public interface ICMD
    {                   
        [OperationContract]  
        bool RunCommandLine(string path, string command, string args, int? timeout, out string output, out string errorOutput);

        [OperationContract]
        bool RunCommandLineAsUser(string path, string command, string args, string user, string password, int? timeout, out string output, out string errorOutput);

        int ExitCode { [OperationContract] get; [OperationContract] set; }
    }
}
