/*
 * Exception for a global parameter whose value is outside what is allowed, either with a
 * caller-written message or with one built from the parameter name, the rejected value and the
 * allowed values.
 */
using System;
using System.Runtime.Serialization;

namespace Utils.Exceptions
{
    [Serializable()]
    public class InvalidGlobalParameterException : Exception
    {
        /// <summary>
        /// For example, name "Timeout", value "abc" and allowed "int" give three tab-indented lines
        /// reading Parameter: Timeout, Invalid value: abc, Allowed Values: int; a null argument
        /// prints as empty text.
        /// </summary>
        private const string MESSAGE = "\tParameter: {0}\n\tInvalid value: {1}\n\tAllowed Values: {2}";
        public string Package { get; private set; }
        public string ParameterName { get; private set; }
        public string ParameterValue { get; private set; }
        public string ParameterRequiredType { get; private set; }

        public InvalidGlobalParameterException()
        {
        }

        public InvalidGlobalParameterException(string msg) : base(msg) { }
        public InvalidGlobalParameterException(string msg, Exception innerExp) : base(msg, innerExp) { }

        /// <summary>
        /// The third argument fills the Allowed Values slot of the template.
        /// </summary>
        public InvalidGlobalParameterException(string paramName, string paramValue, string paramType)
            : base(string.Format(MESSAGE, paramName , paramValue , paramType )) { }

        protected InvalidGlobalParameterException(SerializationInfo serializationInfo, StreamingContext streamingContext)
             : base(serializationInfo, streamingContext)
        { }

    }
}
