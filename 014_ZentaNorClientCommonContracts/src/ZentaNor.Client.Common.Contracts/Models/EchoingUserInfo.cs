/*
 * A UserInfo data contract extended with one flag, IsDefaultSearchByKey.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class EchoingUserInfo : UserInfo
    {
        [DataMember]
        public bool IsDefaultSearchByKey { get; set; }
    }
}
