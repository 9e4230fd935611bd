using System;
using System.Net;

namespace ZentaNor.Rest.Contracts.Exceptions
{
    /// <summary>
    /// Zentanor exception
    /// </summary>
    public class NdException : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of <see cref="NdException"/> class
        /// </summary>
        /// <param name="url">Url</param>
        /// <param name="statusCode">HTTP status code</param>
        public NdException(string url, HttpStatusCode statusCode)
        {
            // No message is passed to the base here, so Message is the framework's default text.
            // Url and StatusCode carry the details.
            this.Url = url;
            this.StatusCode = statusCode;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="NdException"/> class
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="url">Url</param>
        /// <param name="statusCode">HTTP status code</param>
        public NdException(string message, string url, HttpStatusCode statusCode) : base(message)
        {
            // The message goes to the base. Url and StatusCode are kept as given, even when null
            // or a success code.
            this.Url = url;
            this.StatusCode = statusCode;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="NdException"/> class
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception</param>
        /// <param name="url">Url</param>
        /// <param name="statusCode">HTTP status code</param>
        public NdException(string message, Exception innerException, string url, HttpStatusCode statusCode) : base(message, innerException)
        {
            // The inner exception is kept through the base constructor. Both properties have
            // public setters, so handlers can change them after construction.
            this.Url = url;
            this.StatusCode = statusCode;
        }

        /// <summary>
        /// Url
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// HTTP status code
        /// </summary>
        public HttpStatusCode StatusCode { get; set; }
    }
}
