/*
 * A user's info together with the repositories it belongs to.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	[DataContract]
    public class MembershipModel
    {
        [DataMember]
        public IEnumerable<RepositoryInformation> Repositories { get; set; }

        [DataMember]
        public UserModel UserInfo { get; set; }
    }
}
