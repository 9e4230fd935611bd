/*
 * Extends the shared error payload with a nullable conflict type read from "conflictType".
 */
using System.Runtime.Serialization;
using ZentaNor.Rest.Client.Extensions;
using NdConflictType = ZentaNor.Rest.Contracts.Models.V1.NdConflictType;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdError : NdBaseError
    {
        [DataMember(Name = "conflictType")]
        public NdConflictType? Conflict { get; set; }
    }
}
