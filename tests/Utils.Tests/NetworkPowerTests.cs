using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using APSCommon.Drivers;
using Microsoft.Win32;
using PowerDataStructure;
using Xunit;

namespace Utils.Tests
{
    public class NetworkPowerTests
    {
        /// <summary>
        /// xUnit builds this class for every test, so the agent is started before each one.
        /// </summary>
        public NetworkPowerTests()
        {
            Agent.Start();
        }

        [Fact]
        public void MagicPacketReachesPortNine()
        {
            // The listener is bound before the packet is sent, so the packet cannot be missed.
            using (var listener = new UdpClient(new IPEndPoint(IPAddress.Any, 9)))
            {
                // Colons, dashes, dots and no separator may be mixed, in either case.
                Assert.True(Magician.WakeSystem("00:1A-2b.3C4D5E"));
                var from = new IPEndPoint(IPAddress.Any, 0);
                // Five seconds, so a lost packet fails the test instead of hanging it.
                listener.Client.ReceiveTimeout = 5000;
                byte[] packet = listener.Receive(ref from);
                byte[] mac = { 0x00, 0x1A, 0x2B, 0x3C, 0x4D, 0x5E };
                // A magic packet is six 0xFF bytes followed by the six MAC bytes sixteen times,
                // 102 bytes in all.
                Assert.Equal(Enumerable.Repeat((byte)0xFF, 6).Concat(Enumerable.Repeat(mac, 16).SelectMany(m => m)), packet);
            }
            // Five octets are refused, and an empty address throws ArgumentNullException.
            Assert.Throws<ArgumentException>(() => Magician.Mac2Byte("00-1A-2B-3C-4D"));
            Assert.Throws<ArgumentNullException>(() => Magician.WakeSystem(""));
        }

        [Fact]
        public void PingAndAddressesOfThisMachine()
        {
            // Spaces around the address are trimmed.
            Assert.True(Pinger.SendPing(" 127.0.0.1 ", out System.Net.NetworkInformation.PingReply reply));
            // Each destination check is compared with the TTL the loopback reply actually carried,
            // so the test holds whatever the host's default is.
            int ttl = reply.Options.Ttl;
            Assert.Equal(ttl > 120 && ttl < 130, Pinger.SendPing("127.0.0.1", Pinger.PingDestination.HOST_OS, 2000));
            Assert.Equal(ttl == 64, Pinger.SendPing("127.0.0.1", Pinger.PingDestination.HOST_Android_OS));
            Assert.Equal(ttl > 250, Pinger.SendPing("127.0.0.1", Pinger.PingDestination.ME));
            // A ".invalid" name never resolves, so the ping returns false rather than throwing. A
            // blank host throws.
            Assert.False(Pinger.SendPing("no-such-host.invalid"));
            Assert.Throws<ArgumentNullException>(() => Pinger.SendPing(" "));

            // Only IPv4 addresses are listed.
            Assert.All(Network.GetLocalIPs().Cast<IPAddress>(), ip => Assert.Equal(AddressFamily.InterNetwork, ip.AddressFamily));
            var mac = Network.MacAddress.Parse("00:1a-2B:3c:4D:5e");
            // The output is upper case with dashes, whatever separators came in.
            Assert.Equal("00-1A-2B-3C-4D-5E", mac.ToString());
            Assert.Throws<ArgumentException>(() => Network.MacAddress.Parse("00:1a:2B"));
            Assert.Throws<Exception>(() => Network.MacAddress.GetMacFromIP(IPAddress.IPv6Loopback));
        }

        [Fact]
        public void WakeOnLanIsSetOnTheAdaptersInTheRegistry()
        {
            const string classKey = @"SYSTEM\CurrentControlSet\Control\Class\{4D36E972-E325-11CE-BFC1-08002bE10318}";
            // Removing the key first checks that both calls throw when no adapter is registered.
            Registry.LocalMachine.DeleteSubKeyTree(classKey, false);
            Assert.Throws<Exception>(() => RegistryUtils.UpdateHostWOLMultiple(true));
            Assert.Throws<Exception>(() => RegistryUtils.UpdateHostWOL(true));
            try
            {
                var adapters = new Dictionary<string, string>
                {
                    { "0001", "Intel(R) 82578DM Gigabit Network Connection" },
                    { "0002", "Intel(R) 82567LM Gigabit Network Connection" },
                    { "0003", "Other Network Connection" },
                };
                foreach (var adapter in adapters)
                {
                    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(classKey + "\\" + adapter.Key))
                    {
                        key.SetValue("DriverDesc", adapter.Value);
                    }
                }
                // Gives null when either the key or the value is absent.
                string Value(string adapter, string name) => (string)Registry.LocalMachine.OpenSubKey(classKey + "\\" + adapter)?.GetValue(name);

                RegistryUtils.UpdateHostWOLMultiple(true);
                // Only the two named Intel models get WakeOn and EnablePME, each model with its
                // own WakeOn value. The other adapter is left untouched.
                Assert.Equal(new[] { "2", "1", "6", "1", null }, new[] { Value("0001", "WakeOn"), Value("0001", "EnablePME"), Value("0002", "WakeOn"), Value("0002", "EnablePME"), Value("0003", "WakeOn") });
                RegistryUtils.UpdateHostWOL(false);
                // Turning it off sets WakeOn to "0" on both models.
                Assert.Equal(new[] { "0", "0" }, new[] { Value("0001", "WakeOn"), Value("0002", "WakeOn") });
            }
            finally
            {
                // Removed again so later runs start with no adapters.
                Registry.LocalMachine.DeleteSubKeyTree(classKey, false);
            }
        }

        [Fact]
        public void BiosReadsTheSetupLogAndTheRegistry()
        {
            // The Windows folder is "" here, so the setup log is looked for at "Panther\setupact.log"
            // in the working folder, a name that a shell writes as it stands (Mono opens that name
            // as it stands once a folder "Panther" is there).
            Assert.Equal("Legacy", BIOS.BootMode());
            // The path and text reach the shell through environment variables, so no quoting is
            // needed, backslash included.
            Environment.SetEnvironmentVariable("SETUP_LOG", "Panther\\setupact.log");
            Environment.SetEnvironmentVariable("SETUP_TEXT", "2024-01-01 Info Detected boot environment: EFI");
            System.Diagnostics.Process.Start("sh", "-c 'printf \"%s\\n\" \"$SETUP_TEXT\" > \"$SETUP_LOG\"'").WaitForExit();
            Directory.CreateDirectory("Panther");
            try
            {
                Assert.Equal("UEFI", BIOS.BootMode());
            }
            finally
            {
                System.Diagnostics.Process.Start("sh", "-c 'rm \"$SETUP_LOG\"'").WaitForExit();
                // Deleted without recursion: the log is a file beside the folder, not inside it,
                // so the folder is empty.
                Directory.Delete("Panther");
            }

            Registry.SetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", "BIOSVersion", "TEST.BIOS.0042");
            Assert.Equal("TEST.BIOS.0042", BIOS.GetBiosVersion());
        }

        class PowerDriver : IAPSDriver
        {
            /// <summary>
            /// These are volatile because the logger reads them from its own polling thread while
            /// the test writes them.
            /// </summary>
            public volatile string MeState = "M0";
            public volatile int Source = (int)PowerSource.AC;
            public volatile int State = (int)SystemState.S0;
            public string GetMeState() => MeState;
            public DeepSleepState GetDeepSleepState() => DeepSleepState.None;
            public PowerSource GetPowerSource() => (PowerSource)Source;
            public SystemState GetSystemState() => (SystemState)State;
        }

        [Fact]
        public void ApsTraceRecordsEachTransition()
        {
            var driver = new PowerDriver();
            // The last reported state is static, and resetting it makes the first record show no
            // "->" change.
            APSInfoLogger.ResetLastAPSInfo();
            var logger = new APSInfoLogger(driver, APSInfoLogger.LowestRefreshFrequency, true);
            logger.StartLogging();
            // Each pause gives the poller time to see one change. Each change adds one record
            // marked "old->new", and unchanged parts appear as they are.
            Thread.Sleep(400);
            driver.Source = (int)PowerSource.DC;
            Thread.Sleep(400);
            // The starting state plus the AC->DC change.
            Assert.Equal(2, logger.Logs.Count);
            driver.State = (int)SystemState.S3;
            Thread.Sleep(400);
            driver.MeState = "M3";
            Thread.Sleep(400);
            logger.StopLogging();

            var trace = new[]
            {
                "System State: (S0), ME State: (M0), Power Source: (AC)",
                "System State: (S0), ME State: (M0), Power Source: (AC->DC)",
                "System State: (S0->S3), ME State: (M0), Power Source: (DC)",
                "System State: (S3), ME State: (M0->M3), Power Source: (DC)",
            };
            Assert.Equal(trace, logger.Logs.Select(r => r.Result));
            Assert.Equal(trace, logger.Logs.Select(r => r.Result));
            Assert.All(logger.Logs, r => Assert.Equal("APS Trace", r.Action));

            // The first logger of an agent process, one that doesn't track the ME state.
            APSInfoLogger.ResetLastAPSInfo();
            // _LastMEState is cleared by reflection so this logger starts like the first one in a
            // process.
            typeof(APSInfoLogger).GetField("_LastMEState", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            var untracked = new APSInfoLogger(driver, APSInfoLogger.LowestRefreshFrequency, false);
            untracked.StartLogging();
            Thread.Sleep(400);
            driver.Source = (int)PowerSource.AC;
            Thread.Sleep(400);
            untracked.StopLogging();
            // With ME tracking off, the ME state is left empty. The first record carries the
            // driver's current S3 and DC.
            Assert.Equal(new[] { "System State: (S3), ME State: (), Power Source: (DC)", "System State: (S3), ME State: (), Power Source: (DC->AC)" }, untracked.Logs.Select(r => r.Result));
        }

        [Fact]
        public void MemoryAndStepDescriptions()
        {
            var memory = new MemoryUtils();
            // Sizes come as a number in MB, with either decimal mark depending on culture.
            Assert.Matches(@"^\d+([.,]\d+)? MB$", memory.GetWorkingSet());
            Assert.Matches(@"^\d+([.,]\d+)? MB$", memory.GetPrivateWorkingSet());
            Assert.Matches(@"^\d+([.,]\d+)? MB$", memory.GetPeakWorkingSet());

            string root = Tools.NewFolder();
            string work = Path.Combine(root, "a", "b");
            Directory.CreateDirectory(work);
            // The step file sits at Resources/StepsData/<name>/<name>.xml under the folder two
            // levels above the working folder.
            Directory.CreateDirectory(Path.Combine(root, "Resources", "StepsData", "Boot"));
            File.WriteAllText(Path.Combine(root, "Resources", "StepsData", "Boot", "Boot.xml"), "<Step><Description>Boots the SUT</Description></Step>");
            string previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(work);
            try
            {
                Assert.Equal("Boots the SUT", StepDescriptoin.GetStepDescription("Boot"));
                // A step with no file gives "".
                Assert.Equal("", StepDescriptoin.GetStepDescription("Shutdown"));
            }
            finally
            {
                // The working folder is process-wide, so it is restored even when an assert fails.
                Directory.SetCurrentDirectory(previous);
            }
        }
    }
}
