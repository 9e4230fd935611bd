/*
 * Holds a replica's id, bound to the id key as ReplicaID.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdReplica
    {
        [DataMember(Name = "id")]
        public string ReplicaID { get; set; }
    }
}
