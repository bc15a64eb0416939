/*
 * Logger contract that records action and result messages with format arguments. It can clear its
 * records, merge in ILoggerRecord arrays from another source, and report WaitingAction.
 */
using UtilsInterfaces;

namespace Utils.ResultsLog
{
    /// <summary>
    /// Interface for Result Logger (Black box)
    /// </summary>
    public interface IResultLogger
    {
        void LogAction(string msg, params object[] args);

        void LogResult(string msg, params object[] args);

        void LogActionAndResult(string actionMsg, string resultMsg, params object[] args);

        void Clear();

        bool WaitingAction { get;}

        void Merge(ILoggerRecord[] other);

    }
}
