using System.Runtime.Serialization;
using ZentaNor.Rest.Client.Extensions;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdError : NdBaseError
    {
        [DataMember(Name = "conflictType")]
        public NdConflictType? Conflict { get; set; }
    }
}
