using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using Utils;

namespace Utils.Tests
{
    /// <summary>
    /// Hosts a service class on loopback at the name its contract's ContractServiceName gives, and
    /// opens a client channel to it, as the agent and the console do.
    /// </summary>
    sealed class Loopback<TContract> : IDisposable
    {
        readonly ServiceHost _host;
        readonly ChannelFactory<TContract> _factory;

        public Loopback(Type serviceType)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string name = typeof(TContract).GetCustomAttribute<ContractServiceNameAttribute>().ServiceName;
            var address = new Uri($"http://localhost:{port}/{name}");
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.None) { TransferMode = TransferMode.Streamed, MaxReceivedMessageSize = 1 << 24 };
            _host = new ServiceHost(serviceType);
            _host.AddServiceEndpoint(typeof(TContract), binding, address);
            _host.Open();
            _factory = new ChannelFactory<TContract>(binding, new EndpointAddress(address));
            Client = _factory.CreateChannel();
        }

        public TContract Client { get; }

        public void Dispose()
        {
            ((ICommunicationObject)Client).Abort();
            _factory.Abort();
            _host.Abort();
        }
    }
}
