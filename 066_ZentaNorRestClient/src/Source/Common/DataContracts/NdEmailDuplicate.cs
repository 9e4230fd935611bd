/*
 * One possible duplicate of an email: a type string and the envId it points to.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdEmailDuplicate
    {
        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "envId")]
        public string EnvId { get; set; }
    }
}
