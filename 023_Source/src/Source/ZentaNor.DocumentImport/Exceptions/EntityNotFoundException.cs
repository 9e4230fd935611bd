/*
 * Exception type for an entity that can't be found. It has the usual message, inner-exception and
 * serialization constructors, so callers can catch it by type.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.DocumentImport.Exceptions
{
    internal class EntityNotFoundException : Exception
    {
        public EntityNotFoundException()
        {
        }

        public EntityNotFoundException(string message) : base(message)
        {
        }

        public EntityNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected EntityNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
