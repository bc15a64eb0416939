/*
 * Polls a power driver on its own thread and stores a timestamped snapshot whenever the power
 * source, the system or deep sleep state string, or (when enabled) the ME state changes. The
 * constructor builds the thread, StartLogging runs it, Logs turns the snapshots gathered so far
 * into APS Trace records, and StopLogging ends it. The last-seen values and the last converted
 * snapshot are static, so every instance shares them: a new logger records only changes from the
 * previous logger's values, and its first trace shows transitions from that logger's last entry
 * until ResetLastAPSInfo clears them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Utils.ResultsLog;
using UtilsInterfaces;
using log4net;
using APSCommon.Drivers;
using PowerDataStructure;

namespace Utils
{
    public class APSInfoLogger
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(APSInfoLogger));

        public static readonly int LowestRefreshFrequency = 100;
        public static readonly int DefaultRefreshFrequency = 250;

        private bool _stopRequested;

        /// <summary>
        /// Milliseconds to sleep after each poll, whether or not the poll recorded a change.
        /// </summary>
        private readonly int _APSRefreshRate;

        private readonly IAPSDriver _powerDriver;

        /// <summary>
        /// When false, the loop never reads the ME state, so snapshots carry whatever _LastMEState
        /// already held: null at start, empty after ResetLastAPSInfo, or a value left by an earlier
        /// logger that tracked it.
        /// </summary>
        private readonly bool _trackMEState;

        private readonly Thread thread;

        /// <summary>
        /// Last snapshot handed out by Logs; GetAPSTrace() uses it as the predecessor of a logger's
        /// first record, or uses empty values when it is null.
        /// </summary>
        private static APSInfoLogger.APSLogInfo _lastAPSLogInfo = null;

        /// <summary>
        /// These are static and start as null, so the first successful poll of the first logger
        /// always records an entry.
        /// </summary>
        private static string _LastMEState;
        private static string _LastPowerSource;
        private static string _LastSystemStateShortString;
        /// <summary>
        /// The polling thread fills this list and Logs reads it; index i here matches index i in
        /// _logs.
        /// </summary>
        private readonly List<APSInfoLogger.APSLogInfo> internallogs;
        private List<ILoggerRecord> _logs;

        private string MeState { get { return _powerDriver.GetMeState().ToString(); } }

        private string DeepSx { get { return _powerDriver.GetDeepSleepState().ToString(); } }

        private string PowerSource { get { return _powerDriver.GetPowerSource().ToString().ToUpper(); } }

        private string SystemState { get { return _powerDriver.GetSystemState().ToString().ToUpper(); } }

        /// <summary>
        /// Uses the deep sleep state name unless it is None or Sx, and otherwise the upper-cased
        /// system state; for example, a deep sleep state of None yields the system state.
        /// </summary>
        private string SystemStateShortString
        {
            get
            {
                return DeepSx != DeepSleepState.None.ToString() && DeepSx != DeepSleepState.Sx.ToString()
                    ? DeepSx
                    : SystemState;
            }
        }

        private void LoggingThread()
        {
            while (!_stopRequested)
            {
                try
                {
                    DateTime actionTimestamp = DateTime.Now;

                    bool newLogInfo = false;

                    if (_LastPowerSource != PowerSource)
                    {
                        _LastPowerSource = PowerSource;
                        newLogInfo = true;
                    }

                    if (_trackMEState)
                    {
                        if (_LastMEState != MeState)
                        {
                            _LastMEState = MeState;
                            newLogInfo = true;
                        }
                    }

                    if (_LastSystemStateShortString != SystemStateShortString)
                    {
                        _LastSystemStateShortString = SystemStateShortString;
                        newLogInfo = true;
                    }

                    if (newLogInfo)
                    {
                        // The action timestamp is taken before the driver reads and the result
                        // timestamp after them, so together they bracket the poll that found the
                        // change.
                        APSLogInfo apsLogInfo = new APSLogInfo(actionTimestamp, DateTime.Now, _LastSystemStateShortString,
                            _LastMEState, _LastPowerSource);

                        // The first snapshot of this logger gets a result timestamp equal to its
                        // action timestamp.
                        if (internallogs.Count == 0)
                        {
                            apsLogInfo.ResultTimestamp = actionTimestamp;
                        }

                        internallogs.Add(apsLogInfo);
                    }
                }
                catch (Exception e)
                {
                    // A failed driver read is logged, and the loop still sleeps and polls again.
                    _logger.Error(e.ToString());
                }

                Thread.Sleep(_APSRefreshRate);
            }
        }

        public APSInfoLogger(IAPSDriver powerDriver, int APSRefreshRate, bool trackMEState)
        {
            thread = new Thread(
                () =>
                {
                    LoggingThread();
                });

            internallogs = new List<APSInfoLogger.APSLogInfo>();

            _powerDriver = powerDriver;

            _APSRefreshRate = APSRefreshRate;

            _trackMEState = trackMEState;

            Logs = new List<ILoggerRecord>();
        }

        public List<ILoggerRecord> Logs
        {
            get
            {
                // Each read appends only the entries that came since the last read.
                if (internallogs.Count > _logs.Count)
                {
                    // The first entry is compared with the last entry of a previous instance, and
                    // later entries with their predecessor.
                    if (_logs.Count == 0)
                        _logs.Add(new LoggerRecord(internallogs[0].ActionTimestamp, internallogs[0].ResultTimestamp, "APS Trace",
                            internallogs[0].GetAPSTrace()));

                    // Starts at the number of records already built. Example: 3 snapshots and no
                    // records yet give record 0 from GetAPSTrace(), then i = 1 and 2, each
                    // compared with snapshot i - 1.
                    for (int i = _logs.Count; i < internallogs.Count; i++)
                    {
                        _logs.Add(new LoggerRecord(internallogs[i].ActionTimestamp, internallogs[i].ResultTimestamp,
                            "APS Trace",
                            internallogs[i].GetAPSTrace(internallogs[i - 1])));
                    }

                    // Within this logger _logs is no longer empty at this point, so only a later
                    // logger's first record uses this value.
                    _lastAPSLogInfo = internallogs[internallogs.Count - 1];
                }

                return _logs;
            }
            private set { _logs = value; }
        }

        /// <summary>
        /// Runs LoggingThread on the prepared thread; a Thread can be started only once, so a
        /// second call throws.
        /// </summary>
        public void StartLogging()
        {
            thread.Start();
        }

        /// <summary>
        /// Static, so it clears the values for every logger: the next poll records an entry
        /// wherever the driver returns non-empty strings, and the next first record shows only
        /// current values.
        /// </summary>
        public static void ResetLastAPSInfo()
        {
            _LastSystemStateShortString = _LastPowerSource = _LastMEState = String.Empty;
            _lastAPSLogInfo = null;
        }

        /// <summary>
        /// Aborts the polling thread and sets the flag that the loop checks before each poll.
        /// </summary>
        public void StopLogging()
        {
            thread.Abort();
            _stopRequested = true;
        }

        #region Nested type: APSLogInfo

        private class APSLogInfo
        {
            public APSLogInfo(DateTime actionTimeStamp, DateTime resultTimeStamp, string systemState, string meState,
                string powerSource)
            {
                ActionTimestamp = actionTimeStamp;
                ResultTimestamp = resultTimeStamp;
                SystemState = systemState;
                MeState = meState;
                PowerSource = powerSource;
            }

            public DateTime ActionTimestamp { get; set; }

            public DateTime ResultTimestamp { get; set; }

            public String SystemState { get; set; }

            public String MeState { get; set; }

            public String PowerSource { get; set; }

            /// <summary>
            /// Builds the trace for a logger's first record by comparing with _lastAPSLogInfo, or
            /// with an empty snapshot when none exists, so every field then prints without an
            /// arrow.
            /// </summary>
            public string GetAPSTrace()
            {
                if (_lastAPSLogInfo == null)
                {
                    return GetAPSTrace(new APSLogInfo(DateTime.Now, DateTime.Now, "", "", ""));
                }

                return GetAPSTrace(_lastAPSLogInfo);
            }

            /// <summary>
            /// Each field prints (old-&gt;new) when the previous value is non-empty and differs,
            /// and otherwise prints only the current value. Example: previous system state A and
            /// current B give System State: (A-&gt;B).
            /// </summary>
            public string GetAPSTrace(APSLogInfo previousLogInfo)
            {
                StringBuilder sb = new StringBuilder();

                if (previousLogInfo.SystemState.Length != 0 && previousLogInfo.SystemState != SystemState)
                {
                    sb.AppendFormat("System State: ({0}->{1})", previousLogInfo.SystemState, SystemState);
                }
                else
                {
                    sb.AppendFormat("System State: ({0})", SystemState);
                }

                // The ME state is null when a logger that doesn't track it comes first.
                if (!string.IsNullOrEmpty(previousLogInfo.MeState) && previousLogInfo.MeState != MeState)
                {
                    sb.AppendFormat(", ME State: ({0}->{1})", previousLogInfo.MeState, MeState);
                }
                else
                {
                    sb.AppendFormat(", ME State: ({0})", MeState);
                }

                if (previousLogInfo.PowerSource.Length != 0 && previousLogInfo.PowerSource != PowerSource)
                {
                    sb.AppendFormat(", Power Source: ({0}->{1})", previousLogInfo.PowerSource, PowerSource);
                }
                else
                {
                    sb.AppendFormat(", Power Source: ({0})", PowerSource);
                }

                return sb.ToString();
            }
        }

        #endregion
    }
}
