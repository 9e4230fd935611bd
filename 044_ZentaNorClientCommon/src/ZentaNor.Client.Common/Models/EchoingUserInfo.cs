/*
 * Extends the UserInfo data contract with one serialized flag, IsDefaultSearchByKey.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Models
{
    [DataContract]
    public class EchoingUserInfo : UserInfo
    {
        [DataMember]
        public bool IsDefaultSearchByKey { get; set; }
    }
}
