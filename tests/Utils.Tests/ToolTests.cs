using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Utils.Tests
{
    public class ToolTests
    {
        [Fact]
        public void ActiveConnectionsAreDisabledAndEnabledAgain()
        {
            string windir = Tools.NewFolder();
            string system32 = Path.Combine(windir, "System32");
            Tools.Install("netsh.exe", system32);
            // Two connected interfaces, one with a space in its name.
            File.WriteAllText(Path.Combine(system32, "netsh.state"), "Enabled|Connected|Dedicated|Ethernet\nEnabled|Connected|Dedicated|Wi-Fi 2\n");
            // windir is restored in finally so later tests see the real value.
            string previous = Environment.GetEnvironmentVariable("windir");
            Environment.SetEnvironmentVariable("windir", windir);
            try
            {
                Assert.True(ActiveConnectionsUtils.ActiveConnectionsRest());
            }
            finally
            {
                Environment.SetEnvironmentVariable("windir", previous);
            }
            // First the listing, then every interface disabled, then each enabled again in the
            // same order.
            Assert.Equal(new[]
            {
                "interface show interface",
                "interface set interface    Ethernet Disable",
                "interface set interface    Wi-Fi 2 Disable",
                "interface set interface    Ethernet Enable",
                "interface set interface    Wi-Fi 2 Enable",
            }, File.ReadAllLines(Path.Combine(system32, "netsh.log")));
            // The state ends as it began: every interface enabled again.
            Assert.Equal("Enabled|Connected|Dedicated|Ethernet\nEnabled|Connected|Dedicated|Wi-Fi 2\n", File.ReadAllText(Path.Combine(system32, "netsh.state")));
        }

        [Fact]
        public void InstallerRunsDevconForTheDriverOfThisOs()
        {
            string package = Tools.NewFolder();
            // The folder is named by the OS bitness, x64 or x86.
            string arch = Environment.Is64BitOperatingSystem ? "x64" : "x86";
            Tools.Install("Devcon.exe", Path.Combine(package, arch));
            string inf = Path.Combine(package, arch, "ioaccess.inf");
            File.WriteAllText(inf, "[Version]\n");
            string state = Path.Combine(package, arch, "devcon.state");

            InstallerHelper.InstallxSOa(package);
            // Mono splits arguments as a shell does, so the backslash of Root\ioaccess is lost.
            Assert.Equal("Rootioaccess|" + inf, File.ReadAllText(state).Trim());
        }

        [Fact]
        public void WindowsStateManagerShutsDownAndRestartsThroughShutDown()
        {
            Tools.OnPath();
            string log = Path.Combine(Tools.NewFolder(), "shutdown.log");
            Environment.SetEnvironmentVariable("SHUTDOWN_LOG", log);
            var manager = new WindowsStateManager();
            manager.SwitchState(5);
            manager.Reset();
            // Waits up to about 5 s until both calls are logged.
            for (int i = 0; i < 50 && (!File.Exists(log) || File.ReadAllLines(log).Length < 2); i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            // The expected arguments for state 5 depend on the OS major version.
            string s5 = Environment.OSVersion.Version.Major == 6 ? "/p /f" : "-s -f -t 0";
            Assert.Equal(new[] { s5, "/r /f /t 00" }, File.ReadAllLines(log));
        }

        [Fact]
        public void SysScopeRunsItsToolBesideTheRunningService()
        {
            // With neither tool nor service present, it reports "Not Available".
            Assert.Equal("Not Available", new OSUtilities.OSUtilities().CheckSysScopeAvailablity());
            string folder = Tools.NewFolder();
            Tools.Install("SystemScopeCmdLine.exe", folder);
            File.WriteAllText(Path.Combine(folder, "systemscope.state"), "OsInfo: Test OS 1.0\nMEInfo: FW 11.8.50\n");
            string service = Path.Combine(folder, "SystemScopeHostService");
            // A copy of sleep under the service's name gives a running process of that name for 30
            // s.
            File.Copy("/bin/sleep", service);
            Tools.MakeExecutable(service);
            using (var running = System.Diagnostics.Process.Start(service, "30"))
            {
                try
                {
                    var sysScope = new SysScope();
                    for (int i = 0; i < 50 && !sysScope.IsAvailable; i++)
                    {
                        System.Threading.Thread.Sleep(100);
                    }
                    Assert.True(sysScope.IsAvailable);
                    Assert.True(sysScope.GetInfo(out string log, out string error));
                    Assert.Contains("<h2>OsInfo</h2>\nTest OS 1.0<br>", log);
                    Assert.Contains("<h2>MEInfo</h2>\nFW 11.8.50<br>", log);
                    // GetInfo returns the HTML without leaving the log file in Logs.
                    Assert.False(File.Exists(Path.Combine(folder, "Logs", "SystemScopeLog.html")));

                    var os = new OSUtilities.OSUtilities();
                    Assert.Equal("Available", os.CheckSysScopeAvailablity());
                    Assert.Contains("Test OS 1.0", os.GetSysScopeInfo());

                    // The version is read from the tool's version resource: a released build here.
                    File.Copy(typeof(CMD).Assembly.Location, Path.Combine(folder, "SystemScopeCmdLine.exe"), true);
                    Assert.Equal("1.0.0.0", sysScope.FileVersion);
                }
                finally
                {
                    // Killed in finally so the process doesn't outlive a failed assertion.
                    running.Kill();
                }
            }
        }

        [Fact]
        public void PitIsFoundThroughTheRegistryAndRun()
        {
            Agent.Start();
            string folder = Tools.NewFolder();
            Tools.Install("pit.exe", Path.Combine(folder, "pit"));
            File.WriteAllText(Path.Combine(folder, "pit.state"), "CPU: Test CPU\n");
            // PIT finds its folder through the PIT_Path value. The key is deleted in finally.
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Intel Corporation\Platform Information Tool", "PIT_Path", folder + "\\pit");
            try
            {
                var pit = new PIT();
                Assert.Equal(0, pit.GetPitInfo(out string output, out string error));
                // "\r" is removed so the compare works with either line ending.
                Assert.Equal("Platform Information Tool\nCPU: Test CPU", output.Replace("\r", ""));

                // The assembly replaces pit.exe so there is a version resource to read.
                File.Copy(typeof(CMD).Assembly.Location, Path.Combine(folder, "pit", "pit.exe"), true);
                Assert.StartsWith("1.0.0", pit.GetPitVersion());
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Intel Corporation\Platform Information Tool");
            }
        }
    }
}
