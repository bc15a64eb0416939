/*
 * Service names kept as compile-time string constants. All of them except TestSetPluginsManager
 * equal the ServiceName in a contract's ContractServiceName attribute; for example, MeRemoteInfo
 * is the name on IMeInfo. Because they are const, their values are copied into calling assemblies
 * when those are compiled, so a changed name needs those callers rebuilt.
 */
namespace Utils
{
    /// <summary>
    /// All services names (To simplify implementing services by using tiles)
    /// </summary>
    public static class PETSServiceSettings
    {
        public const string AgentCommunicationServiceName   = "AgentCommunication";
        public const string FileSystemServiceName           = "FileSystemService";
        public const string MEInfoServiceName               = "MeRemoteInfo";
        public const string OSUtilityServiceName            = "OSUtilities";
        public const string RegistryHandlerServiceName      = "RegistryHandler";
        public const string TXEInfoServiceName              = "TxeRemoteInfo";
        public const string WMIInfoSearcherServiceName      = "WMIInfoSearcher";
        public const string CMDServiceName                  = "CMD";
        public const string StartStopManagmentServiceName   = "StartStopManagment";
        /// <summary>
        /// Spelled exactly as in IOsStateManager's ContractServiceName, just as StartStopManagment
        /// matches IStartStop.
        /// </summary>
        public const string PowerManagmentServiceName       = "PowerManagment"; 
        public const string TestSetPluginsManagerServiceName= "TestSetPluginsManager";
        public const string UserApplicationsManagerServiceName = "UserApplicationsManager";
    }
}
