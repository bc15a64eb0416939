using System.IO;
using System.Linq;
using PIGeneral;
using Utils.ResultsLog;
using Xunit;

namespace Utils.Tests
{
    public class CommandTests
    {
        /// <summary>
        /// The script writes a blank line between "first" and "second", writes "oops" to stderr and
        /// exits with 3. The test expects the blank line not to appear in the output. The sleeps
        /// make output arrive well after the start.
        /// </summary>
        const string Script = "-c \"sleep 0.3; echo first; echo; echo second; echo oops 1>&2; sleep 0.3; exit 3\"";

        [Fact]
        public void CmdRunsSynchronouslyAndVerifiesIntoTheLog()
        {
            // Runs alternate between a 10000 ms timeout and null, so both paths must give the same
            // output, error and exit code.
            for (int run = 0; run < 5; run++)
            {
                var cmd = new CMD();
                Assert.True(cmd.RunCommandLine("/bin", "bash", Script, run % 2 == 0 ? (int?)10000 : null, out string output, out string error));
                Assert.Equal("first\nsecond", output.Replace("\r", ""));
                Assert.Equal("oops", error.Trim());
                Assert.Equal(3, cmd.ExitCode);
            }
            IResultLogger logger = new RecordsLogger();
            // The Verify methods are static and check the last run. Each call adds one record,
            // whether it passes or fails.
            Assert.True(CMD.VerifyExitCode(3, ref logger));
            Assert.False(CMD.VerifyExitCode(0, ref logger));
            Assert.True(CMD.VerifyOutput("second", ref logger));
            Assert.False(CMD.VerifyOutput("third", ref logger));
            Assert.True(CMD.VerifyOutputbyRegex("^first\\s+sec", ref logger));
            // Five Verify calls above give five records.
            Assert.Equal(5, ((IResultReader)logger).Records.Length);

            // A command that ends at once, before its name is read.
            for (int run = 0; run < 100; run++)
            {
                Assert.True(new CMD().RunCommandLine("/bin", "sh", "-c \"echo hi\"", 10000, out string output, out _));
                Assert.Equal("hi", output);
            }
        }

        [Fact]
        public void CmdTimesOutAndRefusesAMissingTool()
        {
            var cmd = new CMD();
            // The tool's child keeps the output open after the kill.
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // The run must return soon after the 700 ms timeout, below 3000 ms, even though the
            // sleeping child holds the output open.
            Assert.Throws<System.ApplicationException>(() => cmd.RunCommandLine("/bin", "sh", "-c \"sleep 8; exit 0\"", 700, out _, out _));
            Assert.InRange(watch.ElapsedMilliseconds, 700, 3000);
            // A missing tool and a missing folder both give FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => cmd.RunCommandLine("/bin", "NoSuchTool.exe", "", out _, out _));
            Assert.Throws<FileNotFoundException>(() => cmd.RunCommandLine("/no/such/folder", "tool.exe", "", out _, out _));
        }

        [Fact]
        public void CmdRunsKeepTheirOwnOutputInputAndFiles()
        {
            // Agent.Start makes this assembly the entry assembly, whose folder "cmdout" is
            // resolved against below.
            Agent.Start();
            // A second run starts while the first still writes.
            string first = null;
            // The first run sleeps between "a1" and "a2". The run started 200 ms later must see
            // only "b", and the first must still get both lines.
            var other = new System.Threading.Thread(() => new CMD().RunCommandLine("/bin", "sh", "-c \"echo a1; sleep 0.6; echo a2\"", 10000, out first, out _));
            other.Start();
            System.Threading.Thread.Sleep(200);
            Assert.True(new CMD().RunCommandLine("/bin", "sh", "-c \"echo b\"", 10000, out string second, out _));
            other.Join();
            Assert.Equal("b", second);
            Assert.Equal("a1\na2", first);

            // The input ends, so a program reading all of it ends too.
            Assert.True(new CMD(true, null, "hello").RunCommandLine("/bin", "cat", "", 3000, out string echoed, out _));
            Assert.Equal("hello\n/n", echoed);

            // A stale output file in the tool's folder, given relative to the program, is deleted.
            string folder = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), "cmdout");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "tool.sh"), "#!/bin/sh\nexit 0\n");
            Tools.MakeExecutable(Path.Combine(folder, "tool.sh"));
            File.WriteAllText(Path.Combine(folder, "stale.txt"), "old");
            // "cmdout" is relative to the entry assembly's folder, and the run must delete
            // "stale.txt" there.
            Assert.True(new CMD(true, "stale.txt", false).RunCommandLine("cmdout", "tool.sh", "", 3000, out _, out _));
            Assert.False(File.Exists(Path.Combine(folder, "stale.txt")));
        }

        [Fact]
        public void CmdRunsAsynchronouslyIntoTheProcessList()
        {
            // The list is emptied so that Assert.Single below sees only this run's entry.
            AsyncProcessList.CleanProcessList();
            var cmd = new CMD(false, null, false);
            cmd.RunCommandLine("/bin", "bash", Script, out _, out _);
            Assert.Equal(3, cmd.WaitForProcessExitAsync(10000));
            // The entry is keyed by Process.ProcessName read right after the start, which Mono
            // gives as "bash", "/usr/bin/bash" or, before the exec, its own name.
            var list = (System.Collections.IDictionary)typeof(AsyncProcessList).GetField("ProcessList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            // The static ProcessName is set to the key actually stored, so that the static Verify
            // calls read this run's entry.
            CMD.ProcessName = Assert.Single(list.Keys.Cast<string>());
            Assert.True(AsyncProcessList.GetProcessId(CMD.ProcessName) > 0);
            IResultLogger logger = new RecordsLogger();
            Assert.True(CMD.VerifyExitCode(3, ref logger));
            Assert.True(CMD.VerifyOutput("second", ref logger));

            // A command that ends at once, before its name could be read.
            for (int run = 0; run < 20; run++)
            {
                var quick = new CMD(false, null, false);
                quick.RunCommandLine("/bin", "sh", "-c \"exit 5\"", out _, out _);
                Assert.Equal(5, quick.WaitForProcessExitAsync(10000));
                int code = 0;
                // The exit code may be recorded after WaitForProcessExitAsync returns, so this
                // polls for up to 5000 ms. The entry is keyed by "sh".
                Assert.True(System.Threading.SpinWait.SpinUntil(() => AsyncProcessList.GetProcessExitCode("sh", ref code) && code == 5, 5000));
            }
            // Synchronous is static and the asynchronous runs above cleared it. Restoring it keeps
            // later tests synchronous.
            CMD.Synchronous = true;
        }
    }
}

namespace Utils.Tests
{
    public class CommandUtilityTests
    {
        [Fact]
        public void CmdUtilityRunsAToolAndVerifiesTheRun()
        {
            Agent.Start();
            string root = Tools.NewFolder();
            Directory.CreateDirectory(Path.Combine(root, "tools"));
            string tool = Path.Combine(root, "tools", "tool.exe");
            File.WriteAllText(tool, "#!/bin/sh\n[ \"$1\" = slow ] && sleep 8\n[ \"$1\" = stdin ] && cat\necho \"args $*\"\necho warn >&2\nexit 4\n");
            Tools.MakeExecutable(tool);

            // The class splits paths at backslashes only.
            var cmd = new CMDUtility();
            string output = null, error = null;
            for (int run = 0; run < 100; run++)
            {
                Assert.True(cmd.RunCommandLine(root + "\\tools", "tool.exe", "a b", 10000, out output, out error));
                Assert.Equal("args a b", output);
            }
            Assert.Equal("warn", error.Trim());
            IResultLogger logger = new RecordsLogger();
            Assert.True(CMDUtility.VerifyExitCode(4, ref logger));
            Assert.False(CMDUtility.VerifyExitCode(0, ref logger));
            Assert.True(CMDUtility.VerifyOutput("a b", ref logger));
            Assert.False(CMDUtility.VerifyOutputbyRegex("^b", ref logger));
            // A missing tool in an existing folder gives FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => cmd.RunCommandLine(root + "\\tools", "missing.exe", "", 1000, out _, out _));
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // "slow" makes the tool sleep 8 s. The run must end between the 700 ms timeout and
            // 3000 ms.
            Assert.Throws<System.ApplicationException>(() => cmd.RunCommandLine(root + "\\tools", "tool.exe", "slow", 700, out _, out _));
            Assert.InRange(watch.ElapsedMilliseconds, 700, 3000);

            Assert.True(new CMDUtility(true, null, "hello").RunCommandLine(root + "\\tools", "tool.exe", "stdin", 3000, out output, out _));
            Assert.Equal("hello\n/n\nargs stdin", output);

            // Asynchronous runs of a tool that ends at once, each keyed by the tool's name.
            for (int run = 0; run < 20; run++)
            {
                new CMDUtility(false, null, false).RunCommandLine(root + "\\tools", "tool.exe", "", 10000, out _, out _);
                int code = 0;
                // Asynchronous entries are keyed by the tool's name without ".exe".
                Assert.True(System.Threading.SpinWait.SpinUntil(() => AsyncProcessList.GetProcessExitCode("tool", ref code) && code == 4, 5000));
            }
            // Synchronous is static, so it is restored for later tests.
            CMDUtility.Synchronous = true;
        }

        [Fact]
        public void KillProcessGoesOnPastProcessesItCannotLookUp()
        {
            // Here no process's parent can be looked up, as when one ends during the listing.
            var sleeper = System.Diagnostics.Process.Start("sleep", "30");
            // killProcess must still return true and end the process when no parent lookup
            // succeeds.
            Assert.True(ProcessManagment.killProcess(sleeper.Id, true));
            Assert.True(sleeper.WaitForExit(5000));
        }
    }
}
