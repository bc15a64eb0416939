/*
 * Exception type that carries only a caller-supplied message for failed connections.
 */
using System;

namespace Utils.Exceptions
{
    public class ConnectionFailedException : Exception
    {
        public ConnectionFailedException(string message) : base(message)
        {
        }
    }
}
