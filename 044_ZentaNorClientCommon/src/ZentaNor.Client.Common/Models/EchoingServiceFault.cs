/*
 * Serializable data contract that carries a single fault message string.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class EchoingServiceFault
    {
        [DataMember]
        public string Message { get; set; }
    }
}
