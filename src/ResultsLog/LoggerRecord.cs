/*
 * Holds one logged step as a serializable value: an action text with the time it began and a
 * result text with the time it finished. Records order by result time only. The copy constructor
 * turns any ILoggerRecord into an independent value.
 */
using System;
using System.Runtime.Serialization;
using UtilsInterfaces;

namespace Utils.ResultsLog
{
    [DataContract]
    public struct LoggerRecord : ILoggerRecord, IComparable<ILoggerRecord>
    {
        DateTime _actionTimeStamp;
        DateTime _resultTimestamp;
        string _action;
        string _result;
        
        /// <summary>
        /// Sets the result time from the clock at construction, so both times sit close together
        /// until a caller overwrites ResultTimeStamp.
        /// </summary>
        public LoggerRecord(DateTime actionTimestamp, string action, string result)
        {
            _actionTimeStamp = actionTimestamp;
            _resultTimestamp = DateTime.Now;
            _action = action;
            _result = result;
        }

        public LoggerRecord(DateTime actionTimestamp, DateTime resultTimeStamp, string action, string result)
        {
            _actionTimeStamp = actionTimestamp;
            _resultTimestamp = resultTimeStamp;
            _action = action;
            _result = result;
        }

        /// <summary>
        /// Copies all four fields into a new struct that shares nothing mutable with other;
        /// RecordsLogger.RecordsCopy relies on this to hand out detached records.
        /// </summary>
        public LoggerRecord(ILoggerRecord other)
        {
            if (other == null)
                throw new ArgumentNullException("other");
            _actionTimeStamp = other.ActionTimeStamp;
            _resultTimestamp = other.ResultTimeStamp;
            _action = other.Action;
            _result = other.Result;
        }
        
        /// <summary>
        /// The data contract serializes these four properties rather than the private fields, so
        /// renaming a property changes the serialized member name.
        /// </summary>
        [DataMember]
        public DateTime ActionTimeStamp
        {
            get { return _actionTimeStamp; }
            set { _actionTimeStamp = value; }
        }

        [DataMember]
        public DateTime ResultTimeStamp
        {
            get { return _resultTimestamp; }
            set { _resultTimestamp = value; }
        }
        
        [DataMember]
        public string Action
        {
            get { return _action; }
            set { _action = value; }
        }

        [DataMember]
        public string Result
        {
            get { return _result; }
            set { _result = value; }
        }

        /// <summary>
        /// Only ResultTimeStamp decides order: a record finished at 10:00:00.005 sorts before one
        /// finished at 10:00:00.006, and equal result times compare as 0 whatever their texts.
        /// </summary>
        public int CompareTo(ILoggerRecord other)
        {
            if (other == null)
                throw new ArgumentNullException("other");
            return ResultTimeStamp.CompareTo(other.ResultTimeStamp);
        }

        public override string ToString()
        {
            return string.Format("Action TimStamp={0},Result TimeStamp={1}, Action={2}, Result={3}", ActionTimeStamp, ResultTimeStamp, Action, Result);
        }

        public override int GetHashCode()
        {
            // XORs the four member hashes; Action and Result must be non-null here, since their
            // GetHashCode is called directly.
            return Action.GetHashCode() ^ Result.GetHashCode() ^ ActionTimeStamp.GetHashCode() ^ ResultTimeStamp.GetHashCode();
        }
    }
}
