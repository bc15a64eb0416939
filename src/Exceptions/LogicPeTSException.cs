/*
 * Base exception for test-run logic errors that can record the package, test and test step where
 * the problem arose.
 */
using System;
using System.Runtime.Serialization;

namespace Utils.Exceptions
{
    [Serializable()]
    public class LogicPeTSException : Exception
    {
        public string Package { get; private set; }
        public string Test { get; private set; }
        public string TestSteps { get; private set; }

        public LogicPeTSException()
        {
        }

        public LogicPeTSException(string message) : base(message) { }

        public LogicPeTSException(string message, Exception innerExp)
            : base(message, innerExp) { }

        /// <summary>
        /// The shorter context constructors all chain into the five-argument one, filling missing
        /// parts with null.
        /// </summary>
        public LogicPeTSException(string message, string package, Exception innerExp)
            : this(message, package, null, null, innerExp) { }

        /// <summary>
        /// Four strings select this overload rather than the three-argument one, which
        /// EmptyPackageException relies on when it passes null test and step.
        /// </summary>
        public LogicPeTSException(string message, string package, string test, string teststep)
            : this(message, package, test, teststep, null) { }


        /// <summary>
        /// Chains to the message-and-inner constructor first, then stores the context, which is the
        /// only place these properties are set.
        /// </summary>
        public LogicPeTSException(string message, string package, string test, string teststep, Exception innerExp)
            : this(message, innerExp)
        {
            this.Package = package;
            this.Test = test;
            this.TestSteps = teststep;
        }

        protected LogicPeTSException(SerializationInfo serializationInfo, StreamingContext streamingContext)
             : base(serializationInfo, streamingContext)
        { }

    }
}
