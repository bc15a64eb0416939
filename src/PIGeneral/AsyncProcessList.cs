/*
 * Keeps a process-wide table, keyed by process name, of started processes with their id, start
 * time, exit code and output. SetProcess creates the table on first use and adds an entry,
 * SetExitCode and SetOutput fill that entry in later, and the Get methods read it back. When the
 * table or the name is missing, each method logs a message, stores it in the shared _error field
 * and returns -1, false or nothing. CleanProcessList empties the table so that names can be
 * registered again.
 */
using log4net;
using System;
using System.Collections.Generic;
using Utils;

namespace PIGeneral
{
    public static class AsyncProcessList
    {
        /// <summary>
        /// GetProcessId and GetElapsedtime return this on failure; it differs from the -2 that an
        /// entry's exit code holds until SetExitCode runs.
        /// </summary>
        private static int STATUS_FAILURE = -1;

        private static ILog _debuglogger = LogManager.GetLogger(typeof(AsyncProcessList));

        /// <summary>
        /// Null until the first SetProcess call; being internal, it can be read or replaced
        /// directly by code in the same assembly.
        /// </summary>
        internal static Dictionary<string, AsyncProcessInfo> ProcessList = null;

        /// <summary>
        /// Holds the last error message, overwritten by each failure and shared by all methods.
        /// </summary>
        private static string _error = "";

        public static int GetProcessId(string processName)
        {
            if (ProcessList == null)
            {
                _error = "ProcessList doesn't exist in GetProcessId(), may the timeout it's too short";
                _debuglogger.Error(_error);
                return STATUS_FAILURE;
            }


            // A null processName makes ContainsKey throw; the error is logged and rethrown as a
            // new Exception whose message includes the stored _error text.
            try
            {
                if (ProcessList.ContainsKey(processName))
                    return ProcessList[processName].Id;
                else
                {
                    _error = "Process " + processName + " doesn't exist in Process List, may the timeout is too short, couldn't retrieve the ID";
                    _debuglogger.Warn(_error);
                }
            }
            catch (Exception e)
            {
                _debuglogger.Error(_error + e.Message);
                throw new Exception(_error + e.Message);
            }

            return STATUS_FAILURE;
        }

        /// <summary>
        /// Returns milliseconds since the entry's start time, measured at the call. Unlike the
        /// other getters, this method has no catch block, so a null name throws directly.
        /// </summary>
        public static int GetElapsedtime(string processName)
        {
            if (ProcessList == null)
            {
                _error = "ProcessList doesn't exist in GetElapsedtime(), may the timeout it's too short";
                _debuglogger.Error(_error);
                return STATUS_FAILURE;
            }

            if (ProcessList.ContainsKey(processName))
                return ProcessList[processName].CalculateElapsetTime(DateTime.Now);
            else
            {
                _error = "Process " + processName + " doesn't exist in Process List, may the timeout is too short, couldn't retrieve the Elapsed time";
                _debuglogger.Warn(_error);
            }

            return STATUS_FAILURE;
        }


        /// <summary>
        /// Returns true with -2 in exitcode when the process was registered but SetExitCode has not
        /// run yet.
        /// </summary>
        public static bool GetProcessExitCode(string processName, ref int exitcode)
        {
            if (ProcessList == null)
            {
                _error = "ProcessList doesn't exist in GetProcessExitCode(), may the timeout it's too short";
                _debuglogger.Error(_error);
                return false;
            }


            try
            {
                if (ProcessList.ContainsKey(processName))
                {
                    exitcode = ProcessList[processName].Exitcode;
                    return true;
                }
                else
                {
                    _error = "Process " + processName + " doesn't exist in Process List, may the timeout is too short, couldn't retrieve the exit code";
                    _debuglogger.Warn(_error);
                    return false;
                }
            }
            catch (Exception e)
            {
                _debuglogger.Error(_error);
                throw new Exception(_error, e);
            }
        }

        /// <summary>
        /// Returns true with a null output when SetOutput has not run for a registered process.
        /// </summary>
        public static bool GetProcessOutput(string processName, ref string output)
        {
            if (ProcessList == null)
            {
                _error = "ProcessList doesn't exist in GetProcessOutput(), may the timeout it's too short";
                _debuglogger.Error(_error);
                return false;
            }

            try
            {
                if (ProcessList.ContainsKey(processName))
                {
                    output = ProcessList[processName].Output;
                    return true;
                }
                else
                {
                    _error = "Process " + processName + " doesn't exist in Process List, may the timeout is too short, couldn't retrieve the exit code";
                    _debuglogger.Warn(_error);
                    return false;
                }
            }

            catch (Exception e)
            {
                _debuglogger.Error(_error);
                throw new Exception(_error, e);
            }
        }

        /// <summary>
        /// A name that is already present is rejected with false, and its entry, including the
        /// start time, is left unchanged; call CleanProcessList before reusing names.
        /// </summary>
        public static bool SetProcess(string processName, int id, DateTime startedTime)
        {
            if (ProcessList == null)
                ProcessList = new Dictionary<string, AsyncProcessInfo>();

            if (ProcessList.ContainsKey(processName) == false)
            {
                ProcessList.Add(processName, new AsyncProcessInfo(id, startedTime));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false when the table is null or already empty; otherwise it clears the table but
        /// keeps the same dictionary.
        /// </summary>
        public static bool CleanProcessList()
        {
            if (ProcessList != null && ProcessList.Count != 0)
            {
                ProcessList.Clear();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only logs, without setting anything, when the table or the name is missing; SetOutput
        /// follows the same rules for the output text.
        /// </summary>
        public static void SetExitCode(string processName, int exitCode)
        {
            if (ProcessList == null)
            {
                _error = "ProcessList doesn't exist in SetExitCode(), may the timeout it's too short";
                _debuglogger.Error(_error);
                return;
            }

            try
            {
                if (ProcessList.ContainsKey(processName))
                    ProcessList[processName].Exitcode = exitCode;
                else
                {
                    _error = "Process " + processName + " doesn't exist in Process List, can't set the Exit code";
                    _debuglogger.Warn(_error);
                }

            }
            catch (Exception e)
            {
                _debuglogger.Error(_error);
                throw new Exception(_error, e);
            }
        }

        public static void SetOutput(string processName, string output)
        {
            if (ProcessList == null)
            {
                _error = "ProcessList doesn't exist in SetOutput(), may the timeout it's too short";
                _debuglogger.Error(_error);
                return;
            }

            try
            {
                if (ProcessList.ContainsKey(processName))
                    ProcessList[processName].Output = output;
                else
                {
                    _error = "Process " + processName + " doesn't exist in Process List, can't set the Output file";
                    _debuglogger.Warn(_error);
                }

            }
            catch (Exception e)
            {
                _debuglogger.Error(_error);
                throw new Exception(_error, e);
            }
        }
    }
}
