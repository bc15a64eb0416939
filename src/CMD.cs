using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using Utils.ResultsLog;

namespace Utils
{
    [ServiceBehavior(IncludeExceptionDetailInFaults=true)]
    public class CMD : ICMD, IDisposable
    {
        static log4net.ILog _logger = log4net.LogManager.GetLogger(typeof (CMD));
        private StringBuilder _sbStdout;
        private StringBuilder _sbStderr;
        // The last run's output, which the static Output and Verify methods read.
        private static StringBuilder _lastStdout;
        private Process _proc;
        private static bool _synchronous = true;
        private static string _processname = null;
        private static int _syncExitCode = ProcessDoesntExist;
        private string _outputfile;
        private int _exitCode = ProcessDoesntExist;
        private const int DefaultPollingInterval = 500;
        private static bool _pressToContinue = false;
        private static string _stdin = "";
        private const int ProcessDoesntExist = Int32.MinValue;
        public CMD()
        {
            _synchronous = true;
            _processname = null;
            _syncExitCode = ProcessDoesntExist;
            _pressToContinue = false;
            _stdin = "";            
        }
        public CMD(bool synchronous, string outputfile, bool pressToContinue)
        {
            _synchronous = synchronous;
            _outputfile = outputfile;
            _pressToContinue = pressToContinue;
            _stdin = "";            
        }
        public CMD(bool synchronous, string outputfile, string stdin)
        {
            _synchronous = synchronous;
            _outputfile = outputfile;
            _stdin = stdin;
            _pressToContinue = false;
        }

        /// <summary>
        /// Method that changes the path if is called by 32b OS
        /// </summary>
        /// <param name="path">path</param>
        public static String ChangePathx86toProgramfiles(String path)
        {
            _logger.Info("User asked for change path (ProgramFiles(X86)->ProgramFiles)");
            if (!String.IsNullOrEmpty(path) && path.Contains("Program Files (x86)") && !Environment.Is64BitOperatingSystem)
            {
                return path.Replace("Program Files (x86)", "Program Files");
            }
            return path;
        }
        public int ExitCode 
        { 
            get 
            { 
                return _exitCode;
            } 
            set 
            {
                _syncExitCode = value;
                _exitCode = value;
            }
        }
        public static string Output
        {
            get { return _lastStdout.ToString(); }
            set { _lastStdout.Append(value); }
        }

        public static string ProcessName
        {
            get { return _processname; }
            set { _processname = value; }
        }

        public static bool Synchronous
        {
            set { _synchronous = value; }
            get { return _synchronous; }
        }

        /// <summary>
        /// Method that create and check path and command are ok
        /// </summary>
        /// <param name="path">where is the file</param>
        /// <param name="command">command to run</param>
        /// <param name="args">arguments</param>
        /// <param name="timeout">wait process ends</param>
        /// <param name="output"> output string</param>
        /// <param name="errorOutput">error output string</param>
        /// <returns> returns true if it was able to run command</returns>
        public bool RunCommandLine(string path, string command, string args, int? timeout, out string output, out string errorOutput)
        {
            // user and password are null as they are needed only for an invocation with 
            // different username
            return CreateAndRun(path, command, args, null, null, timeout, out output, out errorOutput);
        }
        /// <summary>
        /// Run process as another user and password for user
        /// </summary>
        /// <param name="path">process path</param>
        /// <param name="command">binary</param>
        /// <param name="args">arguments</param>
        /// <param name="user">username</param>
        /// <param name="password">password</param>
        /// <param name="timeout">timeout for wait process respond</param>
        /// <param name="output">process application output</param>
        /// <param name="errorOutput">process  error output</param>
        /// <returns>true if successful</returns>
        public bool RunCommandLineAsUser(string path, string command, string args, string user, string password, int? timeout, out string output, out string errorOutput)
        {
            return CreateAndRun(path, command, args, user, password, timeout, out output, out errorOutput);
        }

        private bool CreateAndRun(string path, string command, string args, string user, string password, int? timeout, out string output, out string errorOutput)
        {
            _sbStdout = new StringBuilder();
            _sbStderr = new StringBuilder();
            var ret = false;
            try
            {
                _logger.Info("Start to build a processinfo");
                try
                {
                    ret = SetStartInfo(path, command, args, timeout, user, password);
                }
                catch (Exception e)
                {
                    _logger.Error("CreateAndRun fail with Exception: " + e.ToString());
                    throw;
                }
                _logger.Info("Finish to build a processinfo");

                return ret;
            }
            finally
            {
                output = _sbStdout.ToString();
                output = output.Replace("\0", "");
                output = output.TrimEnd("\r\n".ToCharArray());
                _sbStdout.Clear();
                _sbStdout.Append(output);
                _lastStdout = _sbStdout;
                errorOutput = _sbStderr.ToString();
            }
        }

        public bool RunCommandLine(string path, string command, string args, out string output, out string errorOutput)
        {
            return RunCommandLine(path, command, args, null, out output, out errorOutput);
        }

        public int WaitForProcessExitAsync()
        {
            while (!_proc.HasExited)
            {
                System.Threading.Thread.Sleep(DefaultPollingInterval);
            }
            // The Exited handler that sets ExitCode may not have run yet.
            return _proc.ExitCode;
        }

        public int WaitForProcessExitAsync(int timeout)
        {
            int i = 0;
            while (!_proc.HasExited && i < timeout)
            {
                System.Threading.Thread.Sleep(DefaultPollingInterval);
                i += DefaultPollingInterval;
            };
            if (i >= timeout)
            {
                _proc.Kill();
            }

            return _proc.HasExited ? _proc.ExitCode : ExitCode;
        }

        public static bool VerifyExitCode(int expectedExitcode, ref IResultLogger logger)
        {
            if (logger == null) throw new ArgumentNullException("logger");

            //return true if no exit code is expected
            if (expectedExitcode == ProcessDoesntExist)
            {
                return true;
            }

            logger.LogAction("Checking for Exit Code \"{0}\".", expectedExitcode);

            if (!_synchronous)
            {
                if (!PIGeneral.AsyncProcessList.GetProcessExitCode(ProcessName, ref _syncExitCode))
                {
                    logger.LogResult("Process Exit Code \"{0}\"", expectedExitcode,
                                     "The process list wasn't created or there is no " + ProcessName + " process");
                    return false;
                }
            }
            if (expectedExitcode == _syncExitCode)
            {
                logger.LogResult("Exit code from {0} matches expected exit code \"{1}\"", ProcessName, _syncExitCode);
                return true;
            }
            else
            {
                logger.LogResult("Exit code doesn't match. Exit code from {0} is {1} and expected exit code is {2}", ProcessName, _syncExitCode, expectedExitcode);
                return false;
            }
        }
        public static bool VerifyOutput(string expectedOutput, ref IResultLogger logger)
        {
            if (logger == null) throw new ArgumentNullException("logger");

            //return true if expected output is empty
            if (String.IsNullOrEmpty(expectedOutput))
            {
                return true;
            }
            
            string output = Output;
            logger.LogAction("Checking if the expected output \"{0}\" contains \"{1}\" from {2} ", output, expectedOutput,
                             ProcessName);

            if (!_synchronous)
            {
                if (!PIGeneral.AsyncProcessList.GetProcessOutput(ProcessName, ref output))
                {
                    logger.LogResult("Output string: \"{0}\" ", expectedOutput,
                        "The process list wasn't created or there is no " + ProcessName + " process");
                    return false;
                }
            }

            if (output.Contains(expectedOutput))
            {
                logger.LogResult("Output string \"{0}\" from {1} contains \"{2}\" as expected.", output, ProcessName, expectedOutput);
                return true;
            }
            else
            {
                logger.LogResult("Output string \"{0}\" from {1} doesn't contain \"{2}\" as expected.", output, ProcessName, expectedOutput);
                return false;
            }
        }
        public static bool VerifyOutputbyRegex(string expectedOutputRegEx, ref IResultLogger logger)
        {
            if (logger == null) throw new ArgumentNullException("logger");

            //return true if expected output regular expression is empty
            if (String.IsNullOrEmpty(expectedOutputRegEx))
            {
                return true;
            }

            logger.LogAction("Checking output from regular expression \"{0}\" from {1} ", expectedOutputRegEx, ProcessName);

            Regex regexOut = new Regex(expectedOutputRegEx);
            string output = Output;
            if (!_synchronous)
            {
                if (!PIGeneral.AsyncProcessList.GetProcessOutput(ProcessName, ref output))
                {
                    logger.LogResult("Output string by RegExp: {0}", expectedOutputRegEx,
                                     "The process list wasn't created or there is no " + ProcessName + " process");
                    return false;
                }
            }
            if (regexOut.IsMatch(output))
            {
                logger.LogResult("Output string using regular expression \"{0}\" from {1} matches the output \"{2}\" as expected.", expectedOutputRegEx, ProcessName, output);
                return true;
            }
            else
            {
                logger.LogResult("Output string using regular expression \"{0}\" from {1} doesn't match the output \"{2}\".", expectedOutputRegEx, ProcessName, output);
                return false;
            }
        }

        /// <summary>
        /// Method that create a new process info and runs a command line 
        /// </summary>
        /// <param name="path">Path where is the file</param>
        /// <param name="command">Command to run</param>
        /// <param name="args">Arguments</param>
        /// <param name="timeout">Wait process response</param>
        /// <param name="user">process username</param>
        /// <param name="pwd">password</param>
        /// <returns>true if OK</returns>
        private bool SetStartInfo(string path, string command, string args, int? timeout, string user, string pwd)
        {
            if (PIGeneral.AsyncProcessList.ProcessList != null && PIGeneral.AsyncProcessList.ProcessList.ContainsKey(command.Replace(".exe", "")))
            {
                PIGeneral.AsyncProcessList.ProcessList.Remove(command.Replace(".exe", ""));
            }

            string CompletePath;
            if (!String.IsNullOrEmpty(path))
            {
                if (path.StartsWith(@"\", StringComparison.InvariantCultureIgnoreCase))
                {
                    path = path.TrimStart(@"\".ToCharArray());
                }

                if (path != (Path.GetFullPath(path)))
                {
                    CompletePath = Path.Combine(GetDirectoryName(Assembly.GetEntryAssembly().Location), path, command);
                }
                else
                {
                    CompletePath = Path.Combine(path, command);
                }
            }
            else if (String.IsNullOrEmpty(path)) 
            { 
                if (Directory.Exists(Environment.GetEnvironmentVariable("windir") + @"\Sysnative"))
                {
                    CompletePath = Path.Combine(Environment.GetEnvironmentVariable("windir") + @"\Sysnative", command);
                }
                else
                {
                    CompletePath = Path.Combine(Environment.GetEnvironmentVariable("windir") + @"\System32", command);
                }
            }
            else
            {
                CompletePath = command;
            }
            if (CheckPathAndFile(CompletePath, command))
            {
                _logger.InfoFormat("Program will create Process , path {0} , command {1} , arguments {2}, timeout {3}",
                                   path, command, args, timeout.GetValueOrDefault());
                _proc = new Process();
                _proc.StartInfo.FileName = CompletePath;
                _proc.StartInfo.Arguments = args;
                _proc.StartInfo.WorkingDirectory = GetDirectoryName(CompletePath);
                _proc.StartInfo.CreateNoWindow = true;
                _proc.StartInfo.RedirectStandardError = true;
                _proc.StartInfo.RedirectStandardOutput = true;
                if (_pressToContinue || !String.IsNullOrEmpty(_stdin))
                    _proc.StartInfo.RedirectStandardInput = true;
                _proc.StartInfo.UseShellExecute = false;
                _proc.StartInfo.Verb = "runas";
                if (!String.IsNullOrEmpty(user) && pwd != null)
                {
                    _logger.Debug("Run Process with User: " + user);
                    _proc.StartInfo.UserName = user;
                    SecureString ssPwd = new SecureString();
                    foreach (char c in pwd.ToCharArray()) ssPwd.AppendChar(c);
                    _proc.StartInfo.Password = ssPwd;
                }

                // Check if output file is expected ... if so delete that file before commencing
                if (_outputfile != null)
                {
                    _logger.Info("Deleting expected output file");
                    string OutputFile = Path.Combine(GetDirectoryName(Assembly.GetEntryAssembly().Location), path ?? "", _outputfile);
                    if (File.Exists(OutputFile))
                    {
                        File.Delete(OutputFile);
                    }
                }

                if (_synchronous)
                {
                    return CreateSynchronousProcess(_proc, timeout);
                }
                return CreateASynchronousProcess(_proc);

            }
            return false;
        }

        /// <summary>
        /// Method that check if the file and directory exist
        /// </summary>
        /// <param name="completePath">where is located the file</param>
        /// <param name="command">program to run</param>
        /// <returns>return true if exists</returns>
        private static bool CheckPathAndFile(string completePath, string command)
        {
            if (Directory.Exists(GetDirectoryName(completePath)))
            {
                if (!(File.Exists(completePath)))
                {
                    _logger.ErrorFormat("CheckPathAndFile, File {0} not found", completePath);
                    throw new FileNotFoundException("File not found. Path " + completePath + " command:" + command);
                }
                return true;
            }

            _logger.ErrorFormat("CheckPathAndFile, Path:{0} doesn't exist or isn't correct", GetDirectoryName(completePath));
            throw new FileNotFoundException("Path:" + GetDirectoryName(completePath) + " doesn't exist or isn't correct");

        }

        private static string GetDirectoryName(string fileName)
        {
            return Path.GetDirectoryName(fileName);
        }

        // The list is keyed by the started file's name: ProcessName throws once the process has exited.
        private void UpdateExitedCode(Object sender, EventArgs e)
        {
            PIGeneral.AsyncProcessList.SetExitCode(Path.GetFileNameWithoutExtension(_proc.StartInfo.FileName), _proc.ExitCode);
            ExitCode = _proc.ExitCode;
        }

        private void UpdateOutput(Object sender, EventArgs e)
        {
            PIGeneral.AsyncProcessList.SetOutput(Path.GetFileNameWithoutExtension(_proc.StartInfo.FileName), _sbStdout.ToString());
        }


        private bool CreateASynchronousProcess(Process proc)
        {
            proc.OutputDataReceived += (sendingProcess, line) => { if (!string.IsNullOrWhiteSpace(line.Data)) { _sbStdout.AppendLine(line.Data); } };
            proc.ErrorDataReceived += (sendingProcess, line) => { if (!string.IsNullOrWhiteSpace(line.Data)) { _sbStderr.AppendLine(line.Data); } };
            proc.Exited += new EventHandler(UpdateExitedCode);

            proc.OutputDataReceived += UpdateOutput;
            proc.Start();
            if (_pressToContinue) proc.StandardInput.WriteLine("/n");
            if(!String.IsNullOrEmpty(_stdin))
            {
                var st = proc.StandardInput;
                st.WriteLine(_stdin);
                st.WriteLine("/n");
                st.Close();
            }                 
            PIGeneral.AsyncProcessList.SetProcess(Path.GetFileNameWithoutExtension(proc.StartInfo.FileName), proc.Id, proc.StartTime);
            // Raised only once the process is in the list, which then takes its exit code.
            proc.EnableRaisingEvents = true;
            _logger.Info("Program will Run with asynchronous output");
            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();
            return proc.Responding;

        }

        private bool CreateSynchronousProcess(Process proc, int? timeout)
        {
            proc.OutputDataReceived += (sendingProcess, line) => { if (!string.IsNullOrWhiteSpace(line.Data)) { _sbStdout.AppendLine(line.Data); } };
            proc.ErrorDataReceived += (sendingProcess, line) => { if (!string.IsNullOrWhiteSpace(line.Data)) { _sbStderr.AppendLine(line.Data); } };

            _logger.Info("Program will Run with synchronous output");
            
            proc.Start();
            if (!proc.HasExited)
            {
                // A process that ends meanwhile has no name to take.
                try { ProcessName = proc.ProcessName; }
                catch (InvalidOperationException) { }
            }

            if (_pressToContinue) proc.StandardInput.WriteLine("/n");
            if (!String.IsNullOrEmpty(_stdin))
            {
                var st = proc.StandardInput;
                st.WriteLine(_stdin);
                st.WriteLine("/n");
                // A program that reads to the end of its input ends only once it is closed.
                st.Close();
            }  
            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();
            _logger.Info("Reading output and error output synchronous");          
            
            bool returnfromwaitforexit = true;
            if (timeout == null || timeout <= 0)
            {
                proc.WaitForExit();
            }
            else
            {
                returnfromwaitforexit = proc.WaitForExit(timeout.Value);
                // The readers of the redirected output finish only after a wait without a limit.
                if (returnfromwaitforexit) proc.WaitForExit();
            }

            if (!proc.HasExited)
            {
                proc.Kill();
                // Bounded: children of the killed tool may keep its output open.
                proc.WaitForExit(1000);
            }
            ExitCode = proc.ExitCode;
            if (!returnfromwaitforexit)
            {
                throw new System.ApplicationException(_sbStderr.ToString() + "Exit Code: " + ExitCode +"\nReturn from waitforexit :" + returnfromwaitforexit);
            }
            return returnfromwaitforexit;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _disposed;
        protected virtual void Dispose(bool disposing)
        {
            if (this._disposed) { return; }
            if (disposing)
            {
                if (Synchronous)
                {
                    if (_proc != null) { _proc.Dispose(); }
                }
                _disposed = true;
            }
        }

    }

}
