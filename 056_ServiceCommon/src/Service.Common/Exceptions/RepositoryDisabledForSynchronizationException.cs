/*
 * Serializable exception type with a message constructor and a message-plus-inner-exception
 * constructor; it adds no data of its own.
 */
using System;

namespace ZentaNor.LDService.Common.Exceptions
{
    [Serializable]
    public class RepositoryDisabledForSynchronizationException : Exception
    {
        public RepositoryDisabledForSynchronizationException(string message) : base(message)
        {
        }

        public RepositoryDisabledForSynchronizationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
