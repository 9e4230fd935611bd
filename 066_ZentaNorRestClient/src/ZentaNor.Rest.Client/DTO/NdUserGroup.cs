/*
 * Represents a user group as exchanged in JSON: id, name and flags for external, hidden and hidden
 * membership, with every member written, false flags included.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdUserGroup
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "external")]
        public bool External { get; set; }

        [DataMember(Name = "hidden")]
        public bool Hidden { get; set; }

        [DataMember(Name = "hideMembership")]
        public bool HideMembership { get; set; }
    }
}
