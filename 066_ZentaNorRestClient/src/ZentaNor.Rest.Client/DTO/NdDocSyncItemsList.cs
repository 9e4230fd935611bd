using System.Collections.Generic;
using System.Runtime.Serialization;

using ZentaNor.Rest.Client.Helpers;

namespace ZentaNor.Rest.Client.DTO
{
    /// <summary>
    /// One page of sync results in several list shapes. NextRaw holds the continuation link.
    /// </summary>
    [DataContract]
    public class NdDocSyncItemsList
    {
        /// <summary>
        /// Returned by GetNext when no usable continuation value exists.
        /// </summary>
        public const long INVALID_NEXT = -1;

        [DataMember(Name = "list")]
        public IEnumerable<NdDocumentSyncItem> SimpleSyncItems { get; set; }

        [DataMember(Name = "standardList")]
        public IEnumerable<NdDocumentStat> SyncItems { get; set; }


        [DataMember(Name = "customList")]
        public IEnumerable<NdDocumentSyncItemWithProfileAttributes> SyncItemsWithAttributes { get; set; }

        [DataMember(Name = "purgedDocs")]
        public IEnumerable<NdPurgedDocumentSyncItem> PurgedItems { get; set; }

        [DataMember(Name = "next")]
        public string NextRaw { get; set; }

        /// <summary>
        /// Return the value of the servermod attribute of the next value which can be used as the next URL request or <see cref="INVALID_NEXT"/>
        /// </summary>
        public long GetNext()
        {

            // For example, NextRaw "…?servermod=1234" gives 1234. A missing or non-numeric
            // parameter gives INVALID_NEXT. A literal "servermod=-1" is indistinguishable from no
            // next page.
            return !long.TryParse(UrlHelper.GetQueryParameterValue(NextRaw, "servermod"), out long next)
                ? INVALID_NEXT
                : next;
        }

    }
}
