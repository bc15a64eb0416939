using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using Utils;
using Utils.AgentCommunication;
using Utils.RegistryHandler;

namespace AgentExample
{
    /// <summary>
    /// Does what the agent does with the library: hosts its services on loopback, one endpoint per
    /// contract at the name its ContractServiceName gives, then calls three of them as the console
    /// would, and closes.
    /// </summary>
    static class Program
    {
        static readonly Dictionary<Type, Type> Services = new Dictionary<Type, Type>
        {
            { typeof(IAgentCommunication), typeof(AgentCommunication) },
            { typeof(ICMD), typeof(CMD) },
            { typeof(IRegistry), typeof(RegistryHandler) },
            { typeof(Utils.FileSystemService.IFileSystemService), typeof(Utils.FileSystemService.FileSystemService) },
            { typeof(Utils.OSUtilities.IOSUtilities), typeof(Utils.OSUtilities.OSUtilities) },
            { typeof(Utils.Wmi.IWmi), typeof(Utils.Wmi.WMIInfoSearcher) },
            { typeof(IStartStop), typeof(StartStopManager) },
            { typeof(IUserApplicationsManager), typeof(UserApplicationsManager) },
        };

        static int Main()
        {
            // Port 0 has the OS pick a free port. The listener is stopped before any host opens so
            // that the hosts can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string baseAddress = $"http://localhost:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            listener.Stop();
            // The same binding object serves the hosts and the clients, so both sides use streamed
            // transfer and no security.
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.None) { TransferMode = TransferMode.Streamed };

            // A host is added only after Open succeeds, so the finally block closes only hosts
            // that opened.
            var hosts = new List<ServiceHost>();
            try
            {
                // Each contract gets its own ServiceHost and one endpoint under the shared base
                // address.
                foreach (var service in Services)
                {
                    var host = new ServiceHost(service.Value);
                    host.AddServiceEndpoint(service.Key, binding, baseAddress + ServiceName(service.Key));
                    host.Open();
                    hosts.Add(host);
                }
                Console.WriteLine($"Hosting {hosts.Count} services at {baseAddress}");

                var agent = Client<IAgentCommunication>(binding, baseAddress);
                Console.WriteLine($"AgentCommunication: agent version {agent.ActiveAgentVersion}");

                var cmd = Client<ICMD>(binding, baseAddress);
                bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
                // The command and its arguments are chosen per platform, with cmd.exe on Windows
                // and sh elsewhere.
                cmd.RunCommandLine(windows ? Environment.SystemDirectory : "/bin", windows ? "cmd.exe" : "sh", windows ? "/c echo hello from the agent" : "-c \"echo hello from the agent\"", 10000, out string output, out string error);
                Console.WriteLine($"CMD: \"{output}\", exit code {cmd.ExitCode}");

                var registry = Client<IRegistry>(binding, baseAddress);
                const string key = @"HKEY_CURRENT_USER\Software\UtilsExample";
                registry.SetValueAtRegistry(key, "LastRun", DateTime.Now.ToString("s"), out error);
                Console.WriteLine($"RegistryHandler: {key}\\LastRun = {registry.GetValueFromRegistry(key, "LastRun", out error)}");
                return 0;
            }
            finally
            {
                hosts.ForEach(h => h.Close());
            }
        }

        static string ServiceName(Type contract)
        {
            // GetCustomAttribute gives null when the attribute is absent, so a contract without
            // ContractServiceNameAttribute throws NullReferenceException here.
            return contract.GetCustomAttribute<ContractServiceNameAttribute>().ServiceName;
        }

        static T Client<T>(BasicHttpBinding binding, string baseAddress)
        {
            // The client address is built through ServiceName, so it always matches the endpoint
            // address of its host.
            return new ChannelFactory<T>(binding, new EndpointAddress(baseAddress + ServiceName(typeof(T)))).CreateChannel();
        }
    }
}
