/*
 * Data contract for a failed REST call, holding its message, URL and numeric status code.
 */
using System.Net;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class EchoingServiceRestResponseFault
    {
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public string Url { get; set; }
        [DataMember]
        public int StatusCode { get; set; }

        /// <summary>
        /// The code is cast to HttpStatusCode for its name, so 404 prints as "404
        /// NotFound::message::url". A code with no enum member prints its number twice.
        /// </summary>
        public override string ToString() => $"{StatusCode} {(HttpStatusCode)StatusCode}::{Message}::{Url}";
    }
}
