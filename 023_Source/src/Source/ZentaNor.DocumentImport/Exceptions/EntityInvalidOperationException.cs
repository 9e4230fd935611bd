/*
 * Exception type for an operation not allowed on an entity. It has the usual message,
 * inner-exception and serialization constructors, so callers can catch it by type.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.DocumentImport.Exceptions
{
    internal class EntityInvalidOperationException : Exception
    {
        public EntityInvalidOperationException()
        {
        }

        public EntityInvalidOperationException(string message) : base(message)
        {
        }

        public EntityInvalidOperationException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected EntityInvalidOperationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
