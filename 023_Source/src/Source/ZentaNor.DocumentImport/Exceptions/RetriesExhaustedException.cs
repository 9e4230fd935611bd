/*
 * Exception type for retries that ran out. It has the usual message, inner-exception and
 * serialization constructors, so callers can catch it by type.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.DocumentImport.Exceptions
{
    internal class RetriesExhaustedException : Exception
    {
        public RetriesExhaustedException()
        {
        }

        public RetriesExhaustedException(string message) : base(message)
        {
        }

        public RetriesExhaustedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected RetriesExhaustedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
