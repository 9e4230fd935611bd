using System;

namespace ZentaNor.Rest.Infrastructure
{
    /// <summary>A call of the REST API whose answer could not be read; it keeps the HTTP status code of the answer.</summary>
    public class DradaZoException : Exception
    {
        public DradaZoException(string message, int? httpStatusCode, Exception innerException) : base(message, innerException)
        {
            HttpStatusCode = httpStatusCode;
        }

        /// <summary>
        /// This is null when no status code of the answer is known.
        /// </summary>
        public int? HttpStatusCode { get; }
    }
}
