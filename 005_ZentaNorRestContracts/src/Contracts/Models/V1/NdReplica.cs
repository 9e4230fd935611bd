/*
 * Holds only a replica identifier, read from and written to the "id" member.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdReplica
    {
        [DataMember(Name= "id")]
        public string ReplicaID { get; set; }
    }
}
