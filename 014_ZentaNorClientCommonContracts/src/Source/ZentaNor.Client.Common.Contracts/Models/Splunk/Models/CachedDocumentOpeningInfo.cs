/*
 * Records the cache situation when a document is opened: none, no cache, present or absent in echo
 * and outdated or equal, or opened from cache.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models.Splunk.Models
{
    public enum CachedDocumentOpeningInfo
    {
        [EnumMember]
        None,

        [EnumMember]
        NoCache,

        [EnumMember]
        PresentInEchoButOutdated,

        [EnumMember]
        PresentInEchoButEqual,

        [EnumMember]
        OpenedFromCache,

        [EnumMember]
        NotPresentInEchoButOutdated,
    }
}
