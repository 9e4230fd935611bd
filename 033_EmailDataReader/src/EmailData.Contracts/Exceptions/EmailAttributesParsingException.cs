/*
 * Exception with a message and, optionally, the inner exception that caused an email attributes
 * parsing failure.
 */
using System;

namespace ZentaNor.EmailData.Contracts.Exceptions
{
    public class EmailAttributesParsingException : Exception
    {
        public EmailAttributesParsingException(string message)
            : base(message)
        {
        }

        public EmailAttributesParsingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
