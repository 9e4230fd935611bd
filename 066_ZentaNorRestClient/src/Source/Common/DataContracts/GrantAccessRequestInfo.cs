/*
 * Carries a request URL together with the text shown for its link.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    public class GrantAccessRequestInfo
    {
        [DataMember]
        public string GrantAccessRequestUrl { get; set; }

        [DataMember]
        public string LinkText { get; set; }
    }
}
