namespace Utils
{
    public class PowerShellUtil
    {
        private const string PATH = @"C:\Windows\System32\WindowsPowerShell\v1.0";
        private const string COMMAND = "PowerShell.exe";
        private const string PATH_WCOS = @"C:\windows\System32\PowerShellCore\6";
        private const string COMMANDWCOS = "pwsh.exe";

        /// <summary>
        /// PowerShell 6 location; timeout is in milliseconds, and zero or less waits without a
        /// limit.
        /// </summary>
        public static bool RunCommandWCOS(string argument, int timeout, out string stdOutput, out string errOutput)
        {
            CMDUtility utility = new CMDUtility();

            return utility.RunCommandLine(PATH_WCOS, COMMANDWCOS, argument, timeout, out stdOutput, out errOutput);
        }

        /// <summary>
        /// Fixed path to Windows PowerShell 5.x; an expired timeout kills the process and throws.
        /// </summary>
        public static bool RunCommand(string argument, int timeout, out string stdOutput, out string errOutput)
        {
            CMDUtility utility = new CMDUtility();         

            return utility.RunCommandLine(PATH, COMMAND, argument, timeout, out stdOutput, out errOutput);
        }
    }
}
