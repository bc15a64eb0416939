/*
 * Exception raised when an Optane operation does not match the current status; alongside the
 * standard constructors, one builds its message from the expected and real status values.
 */
using System;
using System.Runtime.Serialization;
using Utils.Enums;

namespace Utils.Exceptions
{
    /// <summary>
    /// When the operation try of Optane does not correspond with the real status
    /// </summary>
    /// <seealso cref="System.Exception" />
    [Serializable]
    public class WrongOptaneStatusException : Exception
    {
        public WrongOptaneStatusException() { }
        public WrongOptaneStatusException(string message) : base(message) { }
        public WrongOptaneStatusException(string message, Exception innerException) : base(message, innerException) { }
        protected WrongOptaneStatusException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
        /// <summary>
        /// The message lists the expected status before the real one, even though the parameters
        /// take the real state first.
        /// </summary>
        public WrongOptaneStatusException(OptaneStatusEnum realState, OptaneStatusEnum expected)
            : base(string.Concat("Operation could not be executed as Optane is in wrong status. Expected: ", expected, ", Real State: ", realState)) { }

    }
}
