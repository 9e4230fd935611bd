/*
 * Page of repository groups, given both as plain strings and as group info objects, with the raw
 * next link.
 */
using System.Collections.Generic;
using ZentaNor.Rest.Client.Helpers;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdRepositoryGroupList
    {
        [DataMember(Name = "list")] 
        public IEnumerable<string> Items { get; set; }

        [DataMember(Name = "groupInfoList")]
        public IEnumerable<NdUserGroup> Groups { get; set; }

        [DataMember(Name = "next")]
        public string NextRaw { get; set; }

        /// <summary>
        /// Pulls the $skiptoken value out of the next link; returns null when the link is missing,
        /// is not a relative URL or lacks that parameter.
        /// </summary>
        public string GetNext()
        {
            return UrlHelper.GetQueryParameterValue(NextRaw, "$skiptoken");
        }
    }
}
