/*
 * Exception type for a document removal that failed. It has the usual message, inner-exception and
 * serialization constructors, so callers can catch it by type.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.DocumentImport.Exceptions
{
    internal class RemoveDocumentFailedException : Exception
    {
        public RemoveDocumentFailedException()
        {
        }

        public RemoveDocumentFailedException(string message) : base(message)
        {
        }

        public RemoveDocumentFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected RemoveDocumentFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
