/*
 * Exception for a problem in a test set that can name the test set and test block involved, with
 * or without an inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Utils.Exceptions
{
    [Serializable()]
    public class TestsetException : Exception
    {
        /// <summary>
        /// Set only by the two constructors that take a test set and test block; otherwise null.
        /// </summary>
        public string Testset { get; private set; }
        public string Testblock { get; private set; }
        public TestsetException()
        {
        }
        public TestsetException(string message) : base(message) { }
        public TestsetException(string message, Exception innerExp)
            : base(message, innerExp) { }
        /// <summary>
        /// Chains to the message-only constructor, so no inner exception is recorded.
        /// </summary>
        public TestsetException(string message, string testset, string testblock)
            : this(message)
        {
            this.Testset = testset;
            this.Testblock = testblock;
        }
        /// <summary>
        /// Same as the overload above but keeps the inner exception, which may itself be null.
        /// </summary>
        public TestsetException(string message, string testset, string testblock, Exception InnerExp)
            : this(message, InnerExp)
        {
            this.Testset = testset;
            this.Testblock = testblock;
        }
        protected TestsetException(SerializationInfo serializationInfo, StreamingContext streamingContext)
             : base(serializationInfo, streamingContext)
        { }
    }
}
