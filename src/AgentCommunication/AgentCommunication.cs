/*
 * Service endpoint whose one property returns AssemblyVersionAndPath.GetVersion anew on every
 * read; exception details are sent to clients in faults.
 */
using System.ServiceModel;


namespace Utils.AgentCommunication
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    public class AgentCommunication : IAgentCommunication
    {

        public string ActiveAgentVersion
        {
            get
            {
                return AssemblyVersionAndPath.GetVersion();
            }
        }


    }
}
