/*
 * Serializable user record with id, email, display name, organization and an Updated timestamp.
 * EchoingUserInfo extends it with a search flag.
 */
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class UserInfo
    {
        /// <summary>
        /// User Id.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public string Organization { get; set; }

        [DataMember]
        public DateTime Updated { get; set; }
    }
}
