/*
 * An exception whose message is always the same fixed text about offline mode.
 */
using System;

namespace ZentaNor.NdClick.Contracts.Infrastructure.Exceptions
{
    public class OfflineModeException : Exception
    {
        public OfflineModeException()
            : base("The client is in offline mode.")
        {
        }
    }
}
