using System;
using System.Net;

namespace ZentaNor.Rest.Client.Exceptions
{
    /// <summary>
    /// Zentanor exception of the REST client: a failed call with its URL and HTTP status code.
    /// </summary>
    public class NdException : ZentaNor.Rest.Contracts.Exceptions.NdException
    {
        public NdException(string url, HttpStatusCode statusCode) : base(url, statusCode)
        {
        }

        public NdException(string message, string url, HttpStatusCode statusCode) : base(message, url, statusCode)
        {
        }

        public NdException(string message, Exception innerException, string url, HttpStatusCode statusCode)
            : base(message, innerException, url, statusCode)
        {
        }
    }
}
