/*
 * Exception for a failed condition that can carry the raw text being evaluated alongside the usual
 * message and inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Utils.Exceptions
{
    [Serializable()]
    public class ConditionException : Exception
    {
        /// <summary>
        /// Filled only by the three-argument constructor; every other constructor leaves it null.
        /// </summary>
        public string InputString { get; private set; } 

        public ConditionException(string message) : base(message)
        {
        }

        public ConditionException(string message, Exception innerExp) : base(message, innerExp) { }

        /// <summary>
        /// Use this overload when the offending input should travel with the error.
        /// </summary>
        public ConditionException(string message, string inputString, Exception innerExp)
            : base(message, innerExp)
        {
            this.InputString = inputString;
        }

        protected ConditionException(SerializationInfo serializationInfo, StreamingContext streamingContext)
             : base(serializationInfo, streamingContext)
        { }

    }
}
