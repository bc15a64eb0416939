// Stand-in for the maker's manageability library, which reaches the AMT firmware of a machine
// over the network. Plain: each machine is state held in memory under its host name, added by
// the caller; a connection to an unknown host or with other credentials is refused.
using System;
using System.Collections.Generic;
using HLAPI.Wireless;
using Intel.Manageability.PowerPackages;

namespace Intel.Manageability
{
    [Serializable]
    public class ConnectionInfoEX
    {
        public enum AuthMethod
        {
            Any,
            Digest,
            Kerberos
        }

        public ConnectionInfoEX(string host, string userName, string password, bool secure, string certificate, AuthMethod auth)
        {
            Host = host;
            UserName = userName;
            Password = password;
            Secure = secure;
            Certificate = certificate;
            Auth = auth;
        }

        public string Host { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool Secure { get; set; }
        public string Certificate { get; set; }
        public AuthMethod Auth { get; set; }
    }

    /// <summary>
    /// The firmware state of one machine.
    /// </summary>
    public class AMTMachine
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public LegacyPowerPackageDetails PowerPackage { get; set; } = new LegacyPowerPackageDetails();
        public WiFiLinkPolicy LinkPolicy { get; set; }
    }

    public interface IAMTInstance : IDisposable
    {
        IPowerPackages PowerPackages { get; }
        IConfig Config { get; }
    }

    public interface IPowerPackages
    {
        LegacyPowerPackageDetails GetPowerPackage();
        void SetPowerPackage(PowerPackageDetails details);
    }

    public interface IConfig
    {
        IWireless Wireless { get; }
    }

    public interface IWireless
    {
        WiFiLinkPolicy GetWiFiLinkPolicy();
        void SetWiFiLinkPolicy(WiFiLinkPolicy policy);
    }

    public static class AMTInstanceFactory
    {
        public static Dictionary<string, AMTMachine> Machines { get; } = new Dictionary<string, AMTMachine>(StringComparer.OrdinalIgnoreCase);

        public static IAMTInstance CreateEX(ConnectionInfoEX info)
        {
            AMTMachine machine;
            if (info == null || !Machines.TryGetValue(info.Host ?? string.Empty, out machine))
            {
                throw new InvalidOperationException(string.Format("No AMT answers at {0}", info?.Host));
            }
            if (machine.UserName != info.UserName || machine.Password != info.Password)
            {
                throw new UnauthorizedAccessException(string.Format("AMT at {0} refused the credentials", info.Host));
            }
            return new AMTInstance(machine);
        }

        private class AMTInstance : IAMTInstance, IPowerPackages, IConfig, IWireless
        {
            private AMTMachine _machine;

            public AMTInstance(AMTMachine machine)
            {
                _machine = machine;
            }

            public IPowerPackages PowerPackages { get { return this; } }
            public IConfig Config { get { return this; } }
            public IWireless Wireless { get { return this; } }

            private AMTMachine Machine
            {
                get
                {
                    if (_machine == null)
                    {
                        throw new ObjectDisposedException("IAMTInstance");
                    }
                    return _machine;
                }
            }

            public LegacyPowerPackageDetails GetPowerPackage()
            {
                return Machine.PowerPackage;
            }

            public void SetPowerPackage(PowerPackageDetails details)
            {
                Machine.PowerPackage = new LegacyPowerPackageDetails { PowerPackage = details.PowerPackage, InactivityTimeout = details.InactivityTimeout };
            }

            public WiFiLinkPolicy GetWiFiLinkPolicy()
            {
                return Machine.LinkPolicy;
            }

            public void SetWiFiLinkPolicy(WiFiLinkPolicy policy)
            {
                Machine.LinkPolicy = policy;
            }

            public void Dispose()
            {
                _machine = null;
            }
        }
    }
}

namespace Intel.Manageability.PowerPackages
{
    public class SupportedSetPowerPackage
    {
        public SupportedSetPowerPackage(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class LegacyPowerPackageDetails
    {
        public SupportedSetPowerPackage PowerPackage { get; set; }
        public uint InactivityTimeout { get; set; }
    }

    public class PowerPackageDetails
    {
        public PowerPackageDetails(uint inactivityTimeout, SupportedSetPowerPackage powerPackage)
        {
            InactivityTimeout = inactivityTimeout;
            PowerPackage = powerPackage;
        }

        public uint InactivityTimeout { get; }
        public SupportedSetPowerPackage PowerPackage { get; }
    }
}
