/*
 * Data contract carrying only an error message from the echoing service.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class EchoingServiceFault
    {
        [DataMember]
        public string Message { get; set; }
    }
}
