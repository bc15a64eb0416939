using System;
using System.IO;
using System.Diagnostics;
using System.ServiceProcess;
using System.Text;
using log4net;
using Utils.ResultsLog;
using System.Security;
using System.Text.RegularExpressions;
using System.Management;
using System.Reflection;

namespace Utils
{
    /// <summary>
    /// Most state is static and shared by every instance, so one run's exit code and process
    /// name overwrite the previous run's; each run captures its output in buffers of its own.
    /// </summary>
    public class CMDUtility
    {
        private static ILog _logger = LogManager.GetLogger(typeof(CMDUtility));
        private static bool _synchronous = true;
        private static String _processname = null;
        /// <summary>
        /// Int32.MinValue marks "no exit code yet"; VerifyExitCode also treats it as "skip the
        /// check".
        /// </summary>
        private static int _syncExitCode = ProcessDoesntExist;
        private static bool _pressToContinue = false;
        private static string _stdin = "";
        private StringBuilder _sbStdout;
        private StringBuilder _sbStderr;
        // The last run's output, which the static Output and Verify methods read.
        private static StringBuilder _lastStdout;
        private Process _proc;
        private string _outputfile;
        private const int ProcessDoesntExist = Int32.MinValue;
        private int _exitCode = ProcessDoesntExist;
        public int ExitCode
        {
            get { return _exitCode; }
            // Setting also updates the static copy that the static Verify methods read.
            set
            {
                _syncExitCode = value;
                _exitCode = value;
            }
        }

        public static String Output
        {
            get
            {
                // Throws until a run has created the buffer.
                return _lastStdout.ToString();
            }
            set
            {
                // Appends rather than replaces the captured output.
                _lastStdout.Append(value);
            }
        }

        public static String ProcessName
        {
            get
            {
                return _processname;
            }
            set
            {
                _processname = value;
            }
        }

        public static bool Synchronous
        {
            get
            {
                return _synchronous;
            }
            set
            {
                _synchronous = value;
            }
        }

        // Defaults to syncronous sin el pressenter
        public CMDUtility()
        {
            // Every constructor resets the shared static settings, so creating a new instance
            // changes behaviour for code still holding an older one.
            _synchronous = true;
            _processname = null;
            _syncExitCode = ProcessDoesntExist;
            _pressToContinue = false;
            _stdin = "";
        }

        //sincrono o async, output File y pressenter
        public CMDUtility(bool synchronous, string outputfile, bool pressToContinue)
        {
            _synchronous = synchronous;
            _outputfile = outputfile;
            _pressToContinue = pressToContinue;
            _stdin = "";
        }

        //sincrono o async, output File y stdin que se mandará al proceso a lanzar
        public CMDUtility(bool synchronous, string outputfile, string stdin)
        {
            _synchronous = synchronous;
            _outputfile = outputfile;
            _stdin = stdin;
            _pressToContinue = false;
        }

        /// <summary>
        /// A null or non-positive timeout waits with no limit in synchronous mode.
        /// </summary>
        public bool RunCommandLine(string path, string command, string args, int? timeout, out string output, out string errorOutput)
        {
            return CreateAndRun(path, command, args, null, null, timeout, out output, out errorOutput);
        }

        private bool CreateAndRun(String path, String command, String args, String user, String password, int? timeout, out string output, out string errorOutput)
        {
            // Fresh buffers per run; the previous run's output is discarded here.
            _sbStdout = new StringBuilder();
            _sbStderr = new StringBuilder();
            bool ret = false;
            try
            {
                _logger.Info("Start to build a processinfo");
                try
                {
                    ret = SetStartInfo(path, command, args, timeout, user, password);
                }
                catch (Exception e)
                {
                    _logger.Error("Exception: " + e.ToString());
                    throw e;
                }
                _logger.Info("Finish to build a processinfo");
            }
            finally
            {
                // Runs even when starting fails, so the out parameters are always assigned, with
                // whatever was captured so far.
                output = _sbStdout.ToString();
                output = output.Replace("\0", "");//Somehow output is added with a null character, so clean it before sending it to framework result
                // Trims trailing CR and LF characters, e.g. "OK\r\n\r\n" becomes "OK".
                output = output.TrimEnd("\r\n".ToCharArray());//work around to overwrite new line indentation made for putting in build.log on console result field
                // Writes the cleaned text back so the static Output matches what the caller
                // received.
                _sbStdout.Clear();
                _sbStdout.Append(output);
                _lastStdout = _sbStdout;
                _logger.Info("CMD Output (For Debugging purposes) : " + output);
                errorOutput = _sbStderr.ToString();
            }

            return ret;
        }

        public bool RunCommandLine(string path, string command, string args, out string output, out string errorOutput)
        {
            return RunCommandLine(path, command, args, null, out output, out errorOutput);
        }

        /// <summary>
        /// Verifica en la clase estatica si el estado es correcto
        /// </summary>
        /// <param name="expectedExitcode">Código de salida que estamos esperando</param>
        /// <returns>devuelve el estado esperado</returns>
        public static bool VerifyExitCode(int expectedExitcode, ref IResultLogger logger)
        {
            if (expectedExitcode == ProcessDoesntExist)
            {
                //this is to skip validation
                return true;
            }

            logger.LogAction("Checking for Exit Code \"{0}\".", expectedExitcode);

            if (!Synchronous)
            {
                if (!PIGeneral.AsyncProcessList.GetProcessExitCode(ProcessName, ref _syncExitCode))
                {
                    logger.LogResult("Process Exit Code \"{0}\"", expectedExitcode, "The process list wasn't created or there is no " + ProcessName + " process");
                    return false;
                }
            }

            if (expectedExitcode == _syncExitCode)
            {
                logger.LogResult("Exit code from {0} matches expected exit code \"{1}\"", ProcessName, _syncExitCode);
                return true;
            }

            logger.LogResult("Exit code doesn't match. Exit code from {0} is {1} and expected exit code is {2}", ProcessName, _syncExitCode, expectedExitcode);
            return false;
        }

        /// <summary>
        /// verifica en la clase estatica si es correcto
        /// </summary>
        /// <param name="expectedOutput">texto que debe contener la salida del proceso</param>
        public static bool VerifyOutput(string expectedOutput, ref IResultLogger logger)
        {
            if (string.IsNullOrEmpty(expectedOutput))
            {
                //this is to skip validation
                return true;
            }

            // Read before the asynchronous branch, so the logged action shows the synchronous
            // buffer even when the list value is used afterwards.
            string stdout = Output;

            logger.LogAction("Checking if the expected output \"{0}\" contains \"{1}\" from {2} ", stdout, expectedOutput, ProcessName);

            if (!Synchronous)
            {
                if (!PIGeneral.AsyncProcessList.GetProcessOutput(ProcessName, ref stdout))
                {
                    logger.LogResult("Output string: \"{0}\" ", expectedOutput, "The process list wasn't created or there is no " + ProcessName + " process");
                    return false;
                }
            }

            if (stdout.Contains(expectedOutput))
            {
                logger.LogResult("Output string \"{0}\" from {1} contains \"{2}\" as expected.", stdout, ProcessName, expectedOutput);

                return true;
            }

            logger.LogResult("Output string \"{0}\" from {1} doesn't contain \"{2}\" as expected.", stdout, ProcessName, expectedOutput);

            return false;
        }

        /// <summary>
        /// An empty pattern skips the check; an invalid pattern throws from the Regex constructor.
        /// </summary>
        public static bool VerifyOutputbyRegex(string expectedOutputRegEx, ref IResultLogger logger)
        {
            if (string.IsNullOrEmpty(expectedOutputRegEx))
            {
                //this is to skip validation
                return true;
            }

            logger.LogAction("Checking output from regular expression \"{0}\" from {1} ", expectedOutputRegEx, ProcessName);

            Regex exp = new Regex(expectedOutputRegEx);

            string stdout = Output;
            if (!Synchronous)
            {
                if (!PIGeneral.AsyncProcessList.GetProcessOutput(ProcessName, ref stdout))
                {
                    logger.LogResult("Output string by RegExp: {0}", expectedOutputRegEx, "The process list wasn't created or there is no " + ProcessName + " process");
                    return false;
                }
            }

            if (exp.IsMatch(stdout))
            {
                logger.LogResult("Output string using regular expression \"{0}\" from {1} matches the output \"{2}\" as expected.", expectedOutputRegEx, ProcessName, stdout);

                return true;
            }

            logger.LogResult("Output string using regular expression \"{0}\" from {1} doesn't match the output \"{2}\".", expectedOutputRegEx, ProcessName, stdout);


            return false;
        }

        /// <summary>
        /// Setear el objeto y crearlo
        /// </summary>
        private bool SetStartInfo(String path, String command, String args, int? timeout, String user, String pwd)
        {
            // Drops any earlier asynchronous entry for this command, keyed by the name without
            // ".exe", so stale results are not read back.
            if (PIGeneral.AsyncProcessList.ProcessList != null && PIGeneral.AsyncProcessList.ProcessList.ContainsKey(command.Replace(".exe", "")))
                PIGeneral.AsyncProcessList.ProcessList.Remove(command.Replace(".exe", ""));
            string completePath;
            if (!string.IsNullOrEmpty(path))
            {
                //Trim leading BackSlash
                if (path.StartsWith("\\"))
                {
                    // Without this a leading backslash would make a relative folder look rooted.
                    path = path.TrimStart('\\');
                }
                //Check if Path is  relative Path or absolute path based on that prepend location of currently executing assembly
                if (path != Path.GetFullPath(path))
                {
                    completePath = Path.Combine(GetDirectoryName(Assembly.GetEntryAssembly().Location), path, command);
                }
                else
                {
                    completePath = Path.Combine(path, command);
                }
            }
            else
            {
                // Sysnative exists only for 32-bit processes on 64-bit Windows; using it reaches
                // the native System32 instead of the redirected one.
                if(System.IO.Directory.Exists(Environment.GetEnvironmentVariable("windir") + "\\Sysnative"))
                    completePath = Path.Combine(Environment.GetEnvironmentVariable("windir") + "\\Sysnative", command);
                else
                    completePath = Path.Combine(Environment.GetEnvironmentVariable("windir") + "\\System32", command);
            }

            if (CheckPathAndFile(completePath, command))
            {
                _logger.Info("Program will create Process");
                _proc = new Process();
                _proc.StartInfo.FileName = completePath;
                _proc.StartInfo.Arguments = args;
                _proc.StartInfo.WorkingDirectory = GetDirectoryName(completePath);                
                _proc.StartInfo.CreateNoWindow = true;
                _proc.StartInfo.RedirectStandardError = true;
                _proc.StartInfo.RedirectStandardOutput = true;
                // Stdin is redirected only when something will be written to it.
                if (_pressToContinue || !string.IsNullOrEmpty(_stdin))  //si está definido lo de pressToContinue o un stdin redirige el stdin
                    _proc.StartInfo.RedirectStandardInput = true;
                _proc.StartInfo.UseShellExecute = false;
                _proc.StartInfo.Verb = "runas";
                // A user with a null password runs under the current account.
                if (!String.IsNullOrEmpty(user) && pwd != null)
                {
                    _logger.Debug("Run Process with User: " + user);
                    _proc.StartInfo.UserName = user;
                    SecureString tmp = new SecureString();
                    foreach (char s in pwd.ToCharArray())
                    {
                        tmp.AppendChar(s);
                    }
                    _proc.StartInfo.Password = tmp;
                }

                if (_outputfile != null)
                {
                    _logger.Info("Deleting expected output file");
                    // The folder the process runs in.
                    string outputFile = Path.Combine(GetDirectoryName(Assembly.GetEntryAssembly().Location), path ?? "", _outputfile);
                    if (File.Exists(outputFile))
                    {
                        File.Delete(outputFile);
                    }
                }

                if (_synchronous)
                    return CreateSynchronousProcess(_proc, timeout);
                else
                    return CreateASynchronousProcess(_proc, timeout);
            }
            return false;
        }

        private bool CheckPathAndFile(string completePath, string command)
        {
            // Throws instead of returning false, so callers see FileNotFoundException for a
            // missing folder or file.
            if (Directory.Exists(GetDirectoryName(completePath)))
            {
                if (!File.Exists(completePath))
                {
                    _logger.Error("File " + completePath + " not found");
                    throw new FileNotFoundException("File not found. Path" + completePath + " command:" + command);

                }
                else
                    return true;
            }
            else
            {
                _logger.Error("Path: " + GetDirectoryName(completePath) + " doesn't exist or isn't correct");
                throw new FileNotFoundException("Path: " + GetDirectoryName(completePath) + " doesn't exist or isn't correct");
            }
        }

        /// <summary>
        /// Get directory path with filename strip-off
        /// </summary>
        /// <param name="fileName">full path filename</param>
        /// <returns>destination directory path</returns>
        private static string GetDirectoryName(string fileName)
        {
            try
            {
                // Text before the last backslash; with no backslash LastIndexOf gives -1,
                // Substring throws, and an empty string is returned.
                return fileName.Substring(0, fileName.LastIndexOf('\\'));
            }
            catch
            {
                return string.Empty;
            }
        }

        // The list is keyed by the started file's name: ProcessName throws once the process has exited.
        private void UpdateExitedCode(object sender, EventArgs e)
        {
            PIGeneral.AsyncProcessList.SetExitCode(Path.GetFileNameWithoutExtension(_proc.StartInfo.FileName), _proc.ExitCode);
            ExitCode = _proc.ExitCode;
        }

        private void UpdateOutput(object sender, EventArgs e)
        {
            PIGeneral.AsyncProcessList.SetOutput(Path.GetFileNameWithoutExtension(_proc.StartInfo.FileName), _sbStdout.ToString());
        }

        /// <summary>
        /// Returns right after starting; the exit code and output reach the process list through
        /// the event handlers, keyed by process name.
        /// </summary>
        private bool CreateASynchronousProcess(Process proc, int? timeout)
        {
            //Sync with stdout, volcamos el contenido que llegue a stdout en un buffer
            proc.OutputDataReceived += (sendingProcess, line) =>
            { if (!String.IsNullOrWhiteSpace(line.Data)) _sbStdout.AppendLine(line.Data); };

            //Sync with stderr, volcamos el contenido que llegue a stderr en un buffer
            proc.ErrorDataReceived += (sendingProcess, line) =>
            { if (!String.IsNullOrWhiteSpace(line.Data)) _sbStderr.AppendLine(line.Data); };

            proc.Exited += new EventHandler(UpdateExitedCode);
            // Republishes the whole stdout buffer on every line, so the list holds the output so
            // far.
            proc.OutputDataReceived += new DataReceivedEventHandler(UpdateOutput);
            proc.Start();
            // Must follow Start, since StandardInput exists only once the process runs.
            if (_pressToContinue)
                proc.StandardInput.WriteLine("/n");

            if (!string.IsNullOrEmpty(_stdin))
            {
                var data = proc.StandardInput;
                data.WriteLine(_stdin);
                data.WriteLine("/n");
                data.Close();
            }

            PIGeneral.AsyncProcessList.SetProcess(Path.GetFileNameWithoutExtension(proc.StartInfo.FileName), proc.Id, proc.StartTime);
            // Raised only once the process is in the list, which then takes its exit code.
            proc.EnableRaisingEvents = true;
            _logger.Info("Program will Run with asynchronous output");
            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();

            return proc.Responding;
        }

        /// <summary>
        /// Throws ApplicationException when the timeout expires, after killing the process;
        /// otherwise returns true.
        /// </summary>
        private bool CreateSynchronousProcess(Process proc, int? timeout)
        {
            //Sync with stdout, volcamos el contenido que llegue a stdout en un buffer
            proc.OutputDataReceived += (sendingProcess, line) =>
            { if (!String.IsNullOrWhiteSpace(line.Data)) _sbStdout.AppendLine(line.Data); };

            //Sync with stderr, volcamos el contenido que llegue a stderr en un buffer
            proc.ErrorDataReceived += (sendingProcess, line) =>
            { if (!String.IsNullOrWhiteSpace(line.Data)) _sbStderr.AppendLine(line.Data); };

            bool result = true;
            _logger.Info("Program will Run with synchronous output");
            proc.Start();
            // ProcessName throws once the process has exited, so a very short-lived process leaves
            // the previous name in place.
            if (!proc.HasExited)
            {
                try { _processname = proc.ProcessName; }
                catch (InvalidOperationException) { }
            }
            if (_pressToContinue)
                proc.StandardInput.WriteLine("/n");

            if(!string.IsNullOrEmpty(_stdin))
            {
                var data = proc.StandardInput;
                data.WriteLine(_stdin);
                data.WriteLine("/n");
                // A program that reads to the end of its input ends only once it is closed.
                data.Close();
            }


            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();
            _logger.Info("Reading output and error output synchronous");
            // Null or non-positive timeout means wait without a limit.
            if (timeout <= 0 || !timeout.HasValue)
            {
                proc.WaitForExit();
            }
            else
            {
                result = proc.WaitForExit(timeout.Value);
                // The readers of the redirected output finish only after a wait without a limit.
                if (result) proc.WaitForExit();
            }

            // Kill before reading ExitCode, which throws while the process is still running.
            if (!proc.HasExited)
            {
                proc.Kill();
                // Bounded: children of the killed tool may keep its output open.
                proc.WaitForExit(1000);
            }

            ExitCode = proc.ExitCode;

            if (result == false)
                throw new ApplicationException(_sbStderr + @"Exit Code: " + ExitCode + "\nReturn from waitforexit :" + result);
            return result;
        }
    }
}
