using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Utils.Configuration;
using Utils.PrerequesDownload;
using Xunit;

namespace Utils.Tests
{
    public class PrerequisiteTests
    {
        /// <summary>
        /// xUnit builds this class for every test, so the agent is started before each one.
        /// </summary>
        public PrerequisiteTests()
        {
            Agent.Start();
        }

        [Fact]
        public void DownloadListIsReadUpdatedAndLocated()
        {
            // The list file is rewritten below, so its text is kept here and written back in
            // finally.
            string saved = File.ReadAllText(AppConfig.PrerequisitDownloadPath);
            try
            {
                PrerequisiteList list = PrerequisiteInstallManager.GetDownloadList();
                Assert.Equal("Tools.zip", list.Single().DownloadInfo.Name);
                // The original list is read separately and keeps its own values.
                Assert.Equal(".\\Extensions\\Bin", PrerequisiteInstallManager.GetOriginalDownloadList().Single().ExtractInfo.ExtractPath);

                list.Single().DownloadInfo.Description = "Updated tools";
                PrerequisiteInstallManager.UpdatePrerequisiteFile(list);
                Assert.Equal("Updated tools", PrerequisiteInstallManager.GetDownloadList().Single().DownloadInfo.Description);
                // Updating changes only the working list; the original still reads "Firmware
                // tools".
                Assert.Equal("Firmware tools", PrerequisiteInstallManager.GetOriginalDownloadList().Single().DownloadInfo.Description);

                var manager = new PrerequisiteInstallManager();
                // There is no path until the file is in Downloads, and none for a name that is not
                // in the list.
                Assert.Null(manager.GetPrerequisiteInstallPath("Tools.zip"));
                Assert.Null(manager.GetPrerequisiteInstallPath("Other.zip"));
                Directory.CreateDirectory("Downloads");
                File.WriteAllText(Path.Combine("Downloads", "Tools.zip"), "");
                // The path joins ".\\Downloads" with the platform's separator, so only the "\\"
                // before Downloads is fixed.
                Assert.Equal(".\\Downloads" + Path.DirectorySeparatorChar + "Tools.zip", manager.GetPrerequisiteInstallPath("Tools.zip"));
            }
            finally
            {
                File.WriteAllText(AppConfig.PrerequisitDownloadPath, saved);
                // Removed so another test's lookup does not find the file.
                if (Directory.Exists("Downloads")) Directory.Delete("Downloads", true);
            }
        }

        [Fact]
        public void ExtractRunsInItsProgressWindow()
        {
            string folder = Tools.NewFolder();
            string zip = Path.Combine(folder, "tools.zip");
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(archive.CreateEntry("bin/tool.txt").Open())) writer.Write("tool");
            }
            File.WriteAllText(Path.Combine(folder, "broken.zip"), "not an archive");
            var manager = new PrerequisiteInstallManager { ExtractInfo = new ExtractInformation { ExtractPath = Path.Combine(folder, "out") } };
            bool extracted = false, broken = true;
            // ExtractFile shows a progress window, so it runs on a UI thread.
            UiThread.Run(() =>
            {
                extracted = manager.ExtractFile(zip);
                broken = manager.ExtractFile(Path.Combine(folder, "broken.zip"));
            });
            Assert.True(extracted);
            Assert.False(broken);
            // After the broken archive fails, tool.txt is not in the shared output folder, so the
            // good archive is extracted again to check its content.
            Assert.False(File.Exists(Path.Combine(folder, "out", "bin", "tool.txt")));

            UiThread.Run(() => extracted = manager.ExtractFile(zip));
            Assert.True(extracted);
            Assert.Equal("tool", File.ReadAllText(Path.Combine(folder, "out", "bin", "tool.txt")));
        }

        [Fact]
        public void InstallRunsTheInstallerOnceItIsNotInstalled()
        {
            string folder = Tools.NewFolder();
            Tools.Install("setup.exe", folder);
            string key = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\UtilsTestTool";
            Registry.LocalMachine.DeleteSubKeyTree(key, false);
            var manager = new PrerequisiteInstallManager();
            try
            {
                // The first call runs the installer because no uninstall entry carries the display
                // name yet.
                Assert.True(manager.InstallFile("setup.exe", folder, "/quiet", "Utils Test Tool"));
                // With the entry present, the second call must skip the installer and still return
                // true.
                using (RegistryKey entry = Registry.LocalMachine.CreateSubKey(key))
                {
                    entry.SetValue("DisplayName", "Utils Test Tool");
                }
                Assert.True(manager.InstallFile("setup.exe", folder, "/quiet", "Utils Test Tool"));
                // A single "/quiet" line in setup.log shows the installer ran exactly once.
                Assert.Equal(new[] { "/quiet" }, File.ReadAllLines(Path.Combine(folder, "setup.log")));
                // A missing folder gives false.
                Assert.False(manager.InstallFile("setup.exe", Path.Combine(folder, "missing"), "/quiet", "Other Tool"));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            }
        }

        /// <summary>Serves one file on loopback, slowly when asked, on a free port unless one is given.</summary>
        sealed class FileServer : IDisposable
        {
            readonly HttpListener _listener = new HttpListener();

            public FileServer(byte[] content, int delayPerChunk, int port = 0)
            {
                // Port 0 picks a free port, and the probe is released so HttpListener can take it.
                var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, port);
                probe.Start();
                Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/tools.zip";
                probe.Stop();
                // The prefix is the URL up to and including its last "/", since HttpListener
                // prefixes must end in "/".
                _listener.Prefixes.Add(Url.Substring(0, Url.LastIndexOf('/') + 1));
                _listener.Start();
                new Thread(() =>
                {
                    while (_listener.IsListening)
                    {
                        HttpListenerContext context;
                        // GetContext throws once Dispose closes the listener, which ends this
                        // loop.
                        try { context = _listener.GetContext(); }
                        catch { return; }
                        // Each request is served on the thread pool, so a slow download does not
                        // hold up the next request.
                        ThreadPool.QueueUserWorkItem(_ =>
                        {
                            // Write errors, such as a client canceling mid-transfer, are
                            // swallowed.
                            try
                            {
                                // The length is set before the first write so the client knows how
                                // much to expect.
                                context.Response.ContentLength64 = content.Length;
                                // The content goes out in 4096-byte chunks with delayPerChunk
                                // between them, so 64 KiB takes 16 chunks.
                                for (int i = 0; i < content.Length; i += 4096)
                                {
                                    context.Response.OutputStream.Write(content, i, Math.Min(4096, content.Length - i));
                                    Thread.Sleep(delayPerChunk);
                                }
                                context.Response.Close();
                            }
                            catch { }
                        });
                    }
                }) { IsBackground = true }.Start();
            }

            public string Url { get; }

            public void Dispose()
            {
                _listener.Close();
            }
        }

        [Fact]
        public void DownloadListIsReadWithTheInternetThere()
        {
            // App.config's InternetConnectionCheckUrl is on port 9 of this machine.
            bool errorShown = false;
            PrerequisiteList list = null;
            // A one-byte answer on port 9 lets the connection check succeed.
            using (new FileServer(new byte[1], 0, 9))
            {
                UiThread.Run(() =>
                {
                    // The timer clicks away any "Error" box so a failed check cannot block the
                    // test, and it records that one appeared.
                    var timer = new System.Windows.Forms.Timer { Interval = 300 };
                    timer.Tick += (s, e) =>
                    {
                        Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Error");
                        errorShown |= box != null;
                        box?.Controls.OfType<Button>().First().PerformClick();
                    };
                    timer.Start();
                    list = PrerequisiteInstallManager.GetDownloadList();
                    timer.Stop();
                });
            }
            Assert.False(errorShown);
            Assert.Equal("Tools.zip", list.Single().DownloadInfo.Name);
        }

        [Fact]
        public void DownloadWindowFetchesTheFileOrIsCanceled()
        {
            // Bytes cycle from 0 to 255 across 64 KiB, so a dropped or repeated chunk shows up in
            // the comparison.
            byte[] content = Enumerable.Range(0, 64 * 1024).Select(i => (byte)i).ToArray();
            string folder = Tools.NewFolder();
            PrerequisiteInstallManager.Status status = PrerequisiteInstallManager.Status.Failed;
            using (var server = new FileServer(content, 0))
            {
                UiThread.Run(() =>
                {
                    var form = new DownloadManagerForm { Link = server.Url, Downloadpath = folder, DownloadName = "Tools", NewDownloadName = "tools.zip" };
                    // The download starts once the dialog is shown, so its message loop is already
                    // running.
                    form.Shown += (s, e) => form.DownloadFile();
                    form.ShowDialog();
                    status = form.status;
                });
            }
            Assert.Equal(PrerequisiteInstallManager.Status.Succeeded, status);
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(folder, "tools.zip")));

            // At 200 ms per chunk, the 16 chunks take about 3.2 s, well past the 500 ms at which
            // the timer cancels.
            using (var server = new FileServer(content, 200))
            {
                UiThread.Run(() =>
                {
                    var form = new DownloadManagerForm { Link = server.Url, Downloadpath = folder, DownloadName = "Tools", NewDownloadName = "slow.zip" };
                    var timer = new System.Windows.Forms.Timer { Interval = 500 };
                    // The timer is stopped first so the cancel runs only once.
                    timer.Tick += (s, e) => { timer.Stop(); form.CancelCurrentDownload(); };
                    form.Shown += (s, e) => { form.DownloadFile(); timer.Start(); };
                    form.ShowDialog();
                    status = form.status;
                });
            }
            Assert.Equal(PrerequisiteInstallManager.Status.Canceled, status);
        }

        [Fact]
        public void ZipArchivesAreBuiltAndExtractedInsideTheirFolder()
        {
            string folder = Tools.NewFolder();
            string zip = Path.Combine(folder, "a.zip");
            ZipArchiveUtils.CreateEmptyArchive(zip);
            // A second call on an existing archive must not throw.
            ZipArchiveUtils.CreateEmptyArchive(zip);
            File.WriteAllText(Path.Combine(folder, "one.txt"), "one");
            using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Update))
            {
                ZipArchiveUtils.AddFileToArchive(new FileInfo(Path.Combine(folder, "one.txt")), archive, "sub/one.txt");
                // This is a directory entry, ending in "/", so extraction must create empty
                // folders.
                archive.CreateEntry("empty/");
            }
            string target = Path.Combine(folder, "out");
            ZipArchiveUtils.ExtractArchive(zip, target);
            Assert.Equal("one", File.ReadAllText(Path.Combine(target, "sub", "one.txt")));
            // Extracting over existing files throws IOException, and a missing archive throws
            // ArgumentException.
            Assert.Throws<IOException>(() => ZipArchiveUtils.ExtractArchive(zip, target));
            Assert.Throws<ArgumentException>(() => ZipArchiveUtils.ExtractArchive(Path.Combine(folder, "none.zip"), target));

            File.WriteAllText(Path.Combine(target, "sub", "one.txt"), "old");
            // With overwrite on, the "old" text is replaced.
            ZipArchiveUtils.ImprovedExtractToDirectory(zip, target, true);
            Assert.Equal("one", File.ReadAllText(Path.Combine(target, "sub", "one.txt")));
            ZipArchiveUtils.ImprovedExtractToDirectory(zip, Path.Combine(folder, "fresh"), true);
            Assert.True(Directory.Exists(Path.Combine(folder, "fresh", "empty")));

            string climbing = Path.Combine(folder, "climbing.zip");
            using (ZipArchive archive = ZipFile.Open(climbing, ZipArchiveMode.Create))
            {
                // If followed, "../outside.txt" would land in folder, beside target.
                archive.CreateEntry("../outside.txt");
            }
            // The refusal goes to the installer log, whose folder is on the system drive; Mono
            // has none, so the logger's own ArgumentException comes out instead.
            Record.Exception(() => ZipArchiveUtils.ImprovedExtractToDirectory(climbing, target, true));
            // Whatever was thrown, nothing may be written outside target.
            Assert.False(File.Exists(Path.Combine(folder, "outside.txt")));
        }

        [Fact]
        public void MessageBoxReturnsTheAnswer()
        {
            DialogResult result = DialogResult.None;
            UiThread.Run(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 300 };
                timer.Tick += (s, e) =>
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Question");
                    // "&" marks a mnemonic in button text, so it is removed before comparing.
                    Button no = box?.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "No");
                    if (no != null)
                    {
                        // The timer is stopped before clicking so a later tick cannot click again.
                        timer.Stop();
                        no.PerformClick();
                    }
                };
                timer.Start();
                result = TopMostMessageBox.Show("Continue?", "Question", MessageBoxButtons.YesNo);
            });
            Assert.Equal(DialogResult.No, result);
        }

        class Plugin : ITBHandleGUI
        {
            public void CreateAndDisplayGUI(EventArgs args) { }
        }

        [Fact]
        public void UserDialogsGoToTheirSubscriber()
        {
            var dialogs = UserDialogManager.Me;
            // With no subscriber the answer is NoResponse.
            Assert.Equal(DialogResponse.NoResponse, dialogs.NotifyOpenUserDialog(UserDialogTypes.Message, "hello"));
            UserDialogEventArgs seen = null;
            UserDialogManager.UserDialogRegistration answer = (sender, e) => { seen = e; return DialogResponse.Yes; };
            // The manager is one shared instance, so both handlers are removed again in finally.
            dialogs.UserDialogEvent += answer;
            bool? timer = null;
            UserDialogManager.SetTimerState onTimer = state => timer = state;
            dialogs.SetTimeStateEvent += onTimer;
            try
            {
                Assert.Equal(DialogResponse.Yes, dialogs.NotifyOpenUserDialog(UserDialogTypes.yesNoQuestion, "Go on?", "Question"));
                Assert.Equal("Go on?", seen.StrMsg);
                Assert.Equal("Question", seen.Title);
                // A yes/no question carries no form.
                Assert.Null(seen.Displayform);

                var plugin = new Plugin();
                Assert.Equal(DialogResponse.Yes, dialogs.DisplayGUIFromTB(plugin, EventArgs.Empty));
                // The plugin reaches the subscriber wrapped as a custom form.
                Assert.Equal(UserDialogTypes.CustomForm, seen.DialogType);
                Assert.Same(plugin, seen.CustomForm.plugin);

                dialogs.SetMainGuiTimerState(false);
                Assert.False(timer);
            }
            finally
            {
                dialogs.UserDialogEvent -= answer;
                dialogs.SetTimeStateEvent -= onTimer;
            }

            bool ran = false;
            ThreadContextManager.RunFromMainThread(() => ran = true);
            // With no handler attached, the work is not run at all.
            Assert.False(ran);
            Action<Action> onMain = work => work();
            ThreadContextManager.RunFromMainThreadEvent += onMain;
            ThreadContextManager.RunFromMainThread(() => ran = true);
            ThreadContextManager.RunFromMainThreadEvent -= onMain;
            Assert.True(ran);
        }
    }
}
