/*
 * Marks a version as official or unofficial, serialized by member name as a data contract.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    [DataContract]
    public enum DocumentVersionType
    {
        [EnumMember]
        Official,

        [EnumMember]
        Unofficial
    }
}
