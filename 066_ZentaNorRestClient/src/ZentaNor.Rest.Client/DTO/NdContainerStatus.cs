/*
 * Pairs a container's envelope id, read from the id key, with its status string.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdContainerStatus
    {
        [DataMember(Name = "id")]
        public string ContainerEnvelopeId { get; set; }

        [DataMember(Name = "status")]
        public string Status { get; set; }
    }
}
