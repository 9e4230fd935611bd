/*
 * Repository user record with id, display name, optional email, and last login and registration
 * times. Email is left out of output when null; both dates are non-nullable DateTime values.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdRepositoryUserInfo
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "email", EmitDefaultValue = false)]
        public string Email { get; set; }

        [DataMember(Name = "displayName")]
        public string DisplayName { get; set; }

        [DataMember(Name = "lastLogin")]
        public DateTime LastLogin { get; set; }

        [DataMember(Name = "registered")]
        public DateTime Registered { get; set; }
    }
}
