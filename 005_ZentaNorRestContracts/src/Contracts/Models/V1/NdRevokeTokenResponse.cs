/*
 * Reply to a token revocation, with its result under the capitalised member name "Revoked".
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdRevokeTokenResponse
    {
        [DataMember(Name = "Revoked")]
        public bool Revoked { get; set; }
    }
}
