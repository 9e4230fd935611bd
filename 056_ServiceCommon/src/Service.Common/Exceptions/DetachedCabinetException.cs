/*
 * Serializable exception type with a message constructor and a message-plus-inner-exception
 * constructor; it adds no data.
 */
using System;

namespace ZentaNor.LDService.Common.Exceptions
{
    [Serializable]
    public class DetachedCabinetException : Exception
    {
        public DetachedCabinetException(string message) : base(message)
        {
        }

        public DetachedCabinetException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
