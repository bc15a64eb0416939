using UtilsInterfaces;

namespace Utils.ResultsLog
{
    /// <summary>
    /// Interface for Result Logger (Black box) access
    /// </summary>
    public interface IResultReader
    {
        /// <summary>
        /// Settable, so a caller can replace the whole record array.
        /// </summary>
        ILoggerRecord[] Records { get; set;}

        /// <summary>
        /// A separate read-only member alongside Records.
        /// </summary>
        ILoggerRecord[] RecordsCopy { get; }
    }
}
