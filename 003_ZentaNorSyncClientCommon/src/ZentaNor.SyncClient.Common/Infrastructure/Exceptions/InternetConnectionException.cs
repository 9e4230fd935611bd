using System;

namespace ZentaNor.SyncClient.Common.Infrastructure.Exceptions
{
    /// <summary>
    /// The ZentaNor server could not be reached: the windows that load server data close instead of reporting an error.
    /// </summary>
    public class InternetConnectionException : Exception
    {
        public InternetConnectionException()
        {
        }

        public InternetConnectionException(string message) : base(message)
        {
        }

        public InternetConnectionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
