/*
 * Signals that a package has no tests, always with the fixed message below, recording the package
 * name through the inherited context properties.
 */
using System;
using System.Runtime.Serialization;

namespace Utils.Exceptions
{
    [Serializable()]
    public class EmptyPackageException : LogicPeTSException
    {
        /// <summary>
        /// Shared by both package-taking constructors, so callers cannot supply their own wording.
        /// </summary>
        private const string MESSAGE = "There are no tests in the package";

        public EmptyPackageException()
        {
        }

        /// <summary>
        /// Passes null for test and test step, so only the package property is filled.
        /// </summary>
        public EmptyPackageException(string package)
            : base(MESSAGE, package, null, null)
        {
        }

        /// <summary>
        /// Routes through the base overload that also nulls test and test step but keeps the inner
        /// exception.
        /// </summary>
        public EmptyPackageException(string package, Exception innerExp)
            : base (MESSAGE, package, innerExp)
        {
        }

        protected EmptyPackageException(SerializationInfo serializationInfo, StreamingContext streamingContext)
             : base(serializationInfo, streamingContext)
        { }
    }
}
