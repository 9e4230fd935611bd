/*
 * Lists document statuses as a data contract; each EnumMember is serialized by its member name, so
 * renaming a member changes its serialized value.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    [DataContract]
    public enum DocumentStatus
    {
        [EnumMember]
        Approved,
        [EnumMember]
        Signed,
        [EnumMember]
        Locked,
        [EnumMember]
        LockedVersion,
        [EnumMember]
        OnHold,
        [EnumMember]
        Archived,
    }
}
