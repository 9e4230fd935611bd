/*
 * Sync response page holding simple, standard, attribute-bearing and purged item lists plus a raw
 * next link. GetNext pulls the servermod query value out of that link as a number.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

using ZentaNor.Rest.Contracts.Models.V1.Helpers;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdDocSyncItemsList
    {
        /// <summary>
        /// Sentinel returned by GetNext when no number can be read from the next link.
        /// </summary>
        public const long InvalidNext = -1;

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

        public long GetNext()
        {
            // For example, a link with servermod=1234 yields 1234. A value that long.TryParse
            // rejects, such as a non-numeric one, yields InvalidNext.
            return long.TryParse(UrlHelper.GetQueryParameterValue(NextRaw, "servermod"), out var next)
                ? next
                : InvalidNext;
        }
    }
}
