/*
 * Represents a user as exchanged in JSON. Id and DisplayName are always written. Email,
 * organization, lookup sort order and primary cabinet are left out of the output when null.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdUserInfo
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "email", EmitDefaultValue = false)]
        public string Email { get; set; }

        [DataMember(Name = "displayName")]
        public string DisplayName { get; set; }

        [DataMember(Name = "organization", EmitDefaultValue = false)]
        public string Organization { get; set; }

        [DataMember(Name = "sortLookupBy", EmitDefaultValue = false)]
        public string SortLookupBy { get; set; }

        [DataMember(Name = "primaryCabinet", EmitDefaultValue = false)]
        public string PrimaryCabinet { get; set; }
    }
}
