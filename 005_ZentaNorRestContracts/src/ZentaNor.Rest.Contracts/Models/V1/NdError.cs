/*
 * Extends NdBaseError with an optional conflict type, null when the response omits conflictType.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdError : NdBaseError
    {
        [DataMember(Name = "conflictType")]
        public NdConflictType? Conflict { get; set; }
    }
}
