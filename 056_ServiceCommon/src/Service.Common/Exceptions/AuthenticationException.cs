/*
 * Serializable exception type with a message constructor and a message-plus-inner-exception
 * constructor; it adds no data.
 */
using System;

namespace ZentaNor.LDService.Common.Exceptions
{
    [Serializable]
    public class AuthenticationException : Exception
    {
        public AuthenticationException(string message) : base(message)
        {
        }

        public AuthenticationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
