using System;

namespace UtilsInterfaces
{
    /// <summary>
    /// One action of the result log and the result that answered it.
    /// Ordered by RecordsLogger.Merge through IComparable.
    /// </summary>
    public interface ILoggerRecord : IComparable<ILoggerRecord>
    {
        DateTime ActionTimeStamp { get; set; }

        DateTime ResultTimeStamp { get; set; }

        string Action { get; set; }

        string Result { get; set; }
    }
}
