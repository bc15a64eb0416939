using System.IO;
using PIGeneral;
using Utils.ResultsLog;
using Xunit;

namespace Utils.Tests
{
    public class CommandTests
    {
        const string Script = "-c \"sleep 0.3; echo first; echo; echo second; echo oops 1>&2; sleep 0.3; exit 3\"";

        [Fact]
        public void CmdRunsSynchronouslyAndVerifiesIntoTheLog()
        {
            for (int run = 0; run < 5; run++)
            {
                var cmd = new CMD();
                Assert.True(cmd.RunCommandLine("/bin", "bash", Script, run % 2 == 0 ? (int?)10000 : null, out string output, out string error));
                Assert.Equal("first\nsecond", output.Replace("\r", ""));
                Assert.Equal("oops", error.Trim());
                Assert.Equal(3, cmd.ExitCode);
            }
            IResultLogger logger = new RecordsLogger();
            Assert.True(CMD.VerifyExitCode(3, ref logger));
            Assert.False(CMD.VerifyExitCode(0, ref logger));
            Assert.True(CMD.VerifyOutput("second", ref logger));
            Assert.False(CMD.VerifyOutput("third", ref logger));
            Assert.True(CMD.VerifyOutputbyRegex("^first\\s+sec", ref logger));
            Assert.Equal(5, ((IResultReader)logger).Records.Length);
        }

        [Fact]
        public void CmdTimesOutAndRefusesAMissingTool()
        {
            var cmd = new CMD();
            Assert.Throws<System.ApplicationException>(() => cmd.RunCommandLine("/bin", "sleep", "5", 300, out _, out _));
            Assert.Throws<FileNotFoundException>(() => cmd.RunCommandLine("/bin", "NoSuchTool.exe", "", out _, out _));
            Assert.Throws<FileNotFoundException>(() => cmd.RunCommandLine("/no/such/folder", "tool.exe", "", out _, out _));
        }

        [Fact]
        public void CmdRunsAsynchronouslyIntoTheProcessList()
        {
            AsyncProcessList.CleanProcessList();
            var cmd = new CMD(false, null, false);
            cmd.RunCommandLine("/bin", "bash", Script, out _, out _);
            Assert.Equal(3, cmd.WaitForProcessExitAsync(10000));
            Assert.True(AsyncProcessList.GetProcessId("bash") > 0);
            CMD.ProcessName = "bash";
            IResultLogger logger = new RecordsLogger();
            Assert.True(CMD.VerifyExitCode(3, ref logger));
            Assert.True(CMD.VerifyOutput("second", ref logger));
            CMD.Synchronous = true;
        }
    }
}

namespace Utils.Tests
{
    public class CommandUtilityTests
    {
        /// <summary>
        /// CMDUtility splits paths at backslashes only, so on this machine no tool path passes its
        /// check and the run ends in FileNotFoundException; its checks read the run's exit code
        /// and output as the run stores them.
        /// </summary>
        [Fact]
        public void CmdUtilityRefusesAMissingToolAndVerifiesTheRun()
        {
            Agent.Start();
            var cmd = new CMDUtility();
            Assert.Throws<FileNotFoundException>(() => cmd.RunCommandLine(".\\tools", "missing.exe", "", 1000, out _, out _));
            cmd.ExitCode = 4;
            CMDUtility.Output = "args a b";
            IResultLogger logger = new RecordsLogger();
            Assert.True(CMDUtility.VerifyExitCode(4, ref logger));
            Assert.False(CMDUtility.VerifyExitCode(0, ref logger));
            Assert.True(CMDUtility.VerifyOutput("a b", ref logger));
            Assert.False(CMDUtility.VerifyOutputbyRegex("^b", ref logger));
        }
    }
}
