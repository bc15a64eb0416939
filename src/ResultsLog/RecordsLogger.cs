/*
 * Collects action/result records for a test run. LogAction opens a record, and LogResult must
 * close it before another action is logged; LogActionAndResult writes a finished record in one
 * step. The list is guarded by _recordsLock and the open-action flag by its own lock. Records are
 * held boxed behind ILoggerRecord, so edits made through the pending reference reach the stored
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UtilsInterfaces;

namespace Utils.ResultsLog
{
    public class RecordsLogger : IResultLogger, IResultReader
    {
        /// <summary>
        /// True between LogAction and its LogResult; read and written only through WaitingAction.
        /// </summary>
        bool _waitingAction;
        object _waitingActionLock;
        List<ILoggerRecord> _records;
        object _recordsLock;
        // The record that the next LogResult completes.
        ILoggerRecord _pendingAction;
        
        public RecordsLogger()
        {
            _waitingAction = false;
            _waitingActionLock = new object();
            _records = new List<ILoggerRecord>();
            _recordsLock = new object();
        }
        
        #region IResultLogger Members

        public void LogAction(string msg, params object[] args)
        {
            if (WaitingAction)
                throw new Exception("Action Message Without Result Message");
            lock (_recordsLock)
            {
                // The struct is boxed once here, and that same box is both stored in the list and
                // kept as _pendingAction, so LogResult can fill in the result later.
                ILoggerRecord rec = new LoggerRecord(DateTime.Now, string.Format(msg, args), null);
                _records.Add(rec);
                _pendingAction = rec;
                WaitingAction = true;
            }
        }

        public void LogResult(string msg, params object[] args)
        {
            // Pauses briefly before the result time is taken, making a result time equal to an
            // earlier one less likely.
            Thread.Sleep(1);
            if (!WaitingAction)
                throw new Exception("Result Message Without Action Message");
            lock (_recordsLock)
            {
                ILoggerRecord rec = _pendingAction;// get the pending action log, which a merge may have moved
                // Setting through the interface changes the boxed record held in the list itself,
                // not a copy.
                rec.Result = string.Format(msg, args);
                SetResultTime(ref rec);
                WaitingAction = false;
            }
        }

        /// <summary>
        /// Compares against every stored record, including the pending one whose result time was
        /// set when its action was logged. On an exact match, e.g. 12:00:00.004 already present,
        /// the new time becomes 12:00:00.005; the shift is applied once and the shifted time is not
        /// checked again.
        /// </summary>
        private void SetResultTime(ref ILoggerRecord rec)
        {
            DateTime resultTime = DateTime.Now;
            if (_records.Any(s => (s.ResultTimeStamp - resultTime) == TimeSpan.FromMilliseconds(0)))
            {
                resultTime = resultTime.AddMilliseconds(1);
            }
            rec.ResultTimeStamp = resultTime;
        }

        public void LogActionAndResult(string actionMsg, string resultMsg, params object[] args)
        {
            Thread.Sleep(1);
            if (WaitingAction)
                throw new Exception("Action Message Without Result Message");
            // Declared as the interface so the default struct is boxed once; the setters below
            // change that box, which is what gets stored.
            ILoggerRecord rec = new LoggerRecord();

            // With no args the messages are stored verbatim, so braces in them need no escaping;
            // with args both messages are formatted with the same array.
            if (args.Length != 0)
            {
                rec.Action = string.Format(actionMsg, args);
                rec.Result = string.Format(resultMsg, args);
            }
            else
            {
                rec.Action = actionMsg;
                rec.Result = resultMsg;
            }
            rec.ActionTimeStamp = DateTime.Now;
            lock (_recordsLock)
            {
                SetResultTime(ref rec);
                _records.Add(rec);
            }
        }

        /// <summary>
        /// Also drops any open action, so LogResult after Clear throws until a new LogAction.
        /// </summary>
        public void Clear()
        {
            lock (_recordsLock)
            {
                _records.Clear();
                WaitingAction = false;
            }
        }

        public bool WaitingAction 
        {
            get
            {
                lock (_waitingActionLock)
                {
                    return _waitingAction;
                }
            }
            protected set
            {
                lock (_waitingActionLock)
                {
                    _waitingAction = value;
                }
            }
        }

        public void Merge(ILoggerRecord[] other)
        {
            // Sorting by result time places the merged records in time order.
            lock (_recordsLock)
            {
                _records.AddRange(other);
                _records.Sort();
            }
        }
        #endregion

        #region IResultReader Members
        
        /// <summary>
        /// The getter's array holds the same boxed records as the list, so setting a property on
        /// one of its elements changes the stored record; RecordsCopy gives detached values
        /// instead.
        /// </summary>
        public ILoggerRecord[] Records
        {
            get
            {
                lock (_recordsLock)
                {
                    return _records.ToArray();
                }
            }
            // The setter replaces the records.
            set
            {
                lock (_recordsLock)
                {
                    _records.Clear();
                    _records.AddRange(value);
                }
            }
        }

        public ILoggerRecord[] RecordsCopy
        {
            get
            {
                List<ILoggerRecord> ret = new List<ILoggerRecord>();
                lock (_recordsLock)
                {
                    foreach (var other in _records)
                    {
                        // Each copy is a fresh struct boxed separately, so callers may edit the
                        // result without touching this logger.
                        ILoggerRecord newRecord = new LoggerRecord(other);
                        ret.Add(newRecord);                        
                    }
                }
                return ret.ToArray();
            }
        }
        
        #endregion
    }
}
