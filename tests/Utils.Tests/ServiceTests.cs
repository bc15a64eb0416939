using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Threading;
using Utils.AgentCommunication;
using Utils.FileSystemService;
using Utils.OSUtilities;
using Utils.RegistryHandler;
using Utils.Wmi;
using Xunit;

namespace Utils.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void StartStopRequestsReachNotificationSubscribers()
        {
            var seen = new List<Notification>();
            // The handler is on a static event. It is removed in finally so later tests don't add
            // to this list.
            Notifications.NotifyEvent += (s, e) => seen.Add(e.Notification);
            try
            {
                using (var service = new Loopback<IStartStop>(typeof(StartStopManager)))
                {
                    service.Client.AbortRequest();
                    service.Client.PauseRequest();
                }
            }
            finally
            {
                Notifications.RemoveEventHandlers();
            }
            // Notifications arrive in the order of the requests.
            Assert.Equal(new[] { Notification.AbortRequest, Notification.PauseRequest }, seen.ToArray());
        }

        [Fact]
        public void AgentCommunicationGivesTheAgentVersion()
        {
            Agent.Start();
            using (var service = new Loopback<IAgentCommunication>(typeof(AgentCommunication.AgentCommunication)))
            {
                Assert.Equal("1.0.0.0", service.Client.ActiveAgentVersion);
            }
        }

        [Fact]
        public void CmdServiceRunsACommandLine()
        {
            using (var service = new Loopback<ICMD>(typeof(CMD)))
            {
                // The command writes to both streams and exits with 2. RunCommandLine still
                // returns true, and ExitCode carries the 2.
                Assert.True(service.Client.RunCommandLine("/bin", "bash", "-c \"sleep 0.3; echo out; echo err >&2; exit 2\"", 10000, out string output, out string error));
                // Output is compared untrimmed, so its trailing newline must be gone. Error is
                // only compared after Trim.
                Assert.Equal("out", output);
                Assert.Equal("err", error.Trim());
                Assert.Equal(2, service.Client.ExitCode);
            }
        }

        [Fact]
        public void FileSystemServiceStreamsFilesAndManagesFolders()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            byte[] content = new byte[200000];
            // A fixed seed gives the same content every run.
            new Random(1).NextBytes(content);
            using (var service = new Loopback<IFileSystemService>(typeof(FileSystemService.FileSystemService)))
            {
                service.Client.CreateDirectoryOnSUT(folder);
                Assert.True(Directory.Exists(folder));
                // The "sub" folder does not exist yet, so CopyFileToSUT must create it.
                string file = Path.Combine(folder, "sub", "data.bin");
                service.Client.CopyFileToSUT(new RemoteFileInformation { FileName = file, Length = content.Length, FileByteStream = new MemoryStream(content) });
                Assert.Equal(content, File.ReadAllBytes(file));

                RemoteFileInformation download = service.Client.GetFileFromSUT(new DownloadRequest { FileName = file });
                var copy = new MemoryStream();
                download.FileByteStream.CopyTo(copy);
                // The stream is read fully before the download is disposed.
                download.Dispose();
                // The name comes back without its folder.
                Assert.Equal("data.bin", download.FileName);
                Assert.Equal(content.Length, download.Length);
                Assert.Equal(content, copy.ToArray());

                // A non-recursive delete of a non-empty folder faults. A recursive one removes it.
                Assert.Throws<FaultException<ExceptionDetail>>(() => service.Client.DeleteDirectoryFromSUT(folder, false));
                service.Client.DeleteDirectoryFromSUT(folder, true);
                Assert.False(Directory.Exists(folder));
            }
        }

        [Fact]
        public void RegistryHandlerSetsAndReadsValues()
        {
            string key = @"HKEY_CURRENT_USER\Software\UtilsTests\" + Guid.NewGuid().ToString("N");
            using (var service = new Loopback<IRegistry>(typeof(RegistryHandler.RegistryHandler)))
            {
                Assert.True(service.Client.SetValueAtRegistry(key, "Name", "value", out string error));
                Assert.True(service.Client.SetValueAtRegistryWithValueKind(key, "Count", 7, "DWord", out error));
                Assert.Equal("value", service.Client.GetValueFromRegistry(key, "Name", out error));
                Assert.Null(error);
                // The DWord value 7 comes back as the string "7".
                Assert.Equal("7", service.Client.GetValueFromRegistry(key, "Count", out error));
                // A missing value gives an empty string, and the reason is in error.
                Assert.Equal("", service.Client.GetValueFromRegistry(key, "Missing", out error));
                Assert.StartsWith("A key with the name: Missing does not exist", error);
                // An unknown value kind fails with a message and writes nothing: "Kind" then reads
                // as empty.
                Assert.False(service.Client.SetValueAtRegistryWithValueKind(key, "Kind", 1, "NoSuchKind", out error));
                Assert.Equal("Invalid registry Value Kind NoSuchKind", error);
                Assert.Equal("", service.Client.GetValueFromRegistry(key, "Kind", out error));

                Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\UtilsTests\Present").Close();
                // A path without a hive and one with HKEY_LOCAL_MACHINE must both find the key.
                Assert.True(service.Client.CheckIfEntryExistAtRegistry(@"SOFTWARE\UtilsTests\Present"));
                Assert.True(service.Client.CheckIfEntryExistAtRegistry(@"HKEY_LOCAL_MACHINE\SOFTWARE\UtilsTests\Present"));
                Assert.False(service.Client.CheckIfEntryExistAtRegistry(@"SOFTWARE\UtilsTests\Absent"));
            }
        }

        [Fact]
        public void UserApplicationsAreRegisteredBySession()
        {
            using (var service = new Loopback<IUserApplicationsManager>(typeof(UserApplicationsManager)))
            {
                Assert.True(service.Client.Register(3, "net.pipe://localhost/app3"));
                Assert.Equal("net.pipe://localhost/app3", service.Client.GetApplicationAddress(3));
                Assert.True(service.Client.Unegister(3));
                // A second unregister of session 3 fails, and its address is then null.
                Assert.False(service.Client.Unegister(3));
                Assert.Null(service.Client.GetApplicationAddress(3));
            }
        }

        [Fact]
        public void OsUtilitiesOpenAndReadATextFileInsideTheBaseFolder()
        {
            // Folder goes first on PATH so the file the service opens gets the NOTEPAD_TYPES text.
            Tools.OnPath();
            Environment.SetEnvironmentVariable("NOTEPAD_TYPES", "typed by the operator");
            using (var service = new Loopback<IOSUtilities>(typeof(OSUtilities.OSUtilities)))
            {
                string path = service.Client.CreateAndOpenTXTFile();
                Assert.StartsWith(AppDomain.CurrentDomain.BaseDirectory, path);
                string text = "";
                // Polls up to 50 × 100 ms, about 5 s, since the text arrives after the file is
                // opened.
                for (int i = 0; i < 50 && text.Length == 0; i++, Thread.Sleep(100))
                {
                    text = service.Client.ReadAndCloseTXTFile(Path.GetFileName(path));
                }
                Assert.Equal("typed by the operator", text);
                File.Delete(path);

                // A name leading out of the base folder faults.
                Assert.Throws<FaultException<ExceptionDetail>>(() => service.Client.ReadAndCloseTXTFile("../outside.txt"));
                // TickCount is milliseconds since boot. Boot time must fall between now minus
                // that, less a minute of slack, and now.
                Assert.InRange(service.Client.LastBootTime, DateTime.Now.AddMilliseconds(-Environment.TickCount - 60000), DateTime.Now);
                // Here the system time can't be set (there is no kernel32), and the caller is told.
                Assert.Throws<FaultException<ExceptionDetail>>(() => service.Client.SetLocalAgentTime("UTC", DateTime.Now));

                // A call's fault reaches the code that ran it through Using.
                Assert.Throws<FaultException<ExceptionDetail>>(() => ((ICommunicationObject)service.Client).Using(c => ((IOSUtilities)c).ReadAndCloseTXTFile("../outside.txt")));
            }
        }

        [Fact]
        public void WmiSearcherReadsAFileVersion()
        {
            using (var service = new Loopback<IWmi>(typeof(WMIInfoSearcher)))
            {
                Assert.StartsWith("1.0.0", service.Client.FindVersionByFilePath(typeof(CMD).Assembly.Location));
                // A missing file gives an empty string, not a fault.
                Assert.Equal(string.Empty, service.Client.FindVersionByFilePath("/no/such/file.dll"));
            }
        }
    }
}
