/*
 * One page of repository group data: group names, group details and a raw "next" link that leads
 * to the following page.
 */
using ZentaNor.Rest.Contracts.Models.V1.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NdUserGroup = ZentaNor.Rest.Client.DTO.NdUserGroup;

namespace ZentaNor.Rest.Contracts.Models.V1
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
        /// Pulls the $skiptoken value out of the next link. Returns null when NextRaw is null, is
        /// absolute, has no query, or lacks that parameter.
        /// </summary>
        public string GetNext()
        {
            return NextRaw.GetQueryParameterValue(UrlHelper.RepositoryQuerySkiptokenParameter);
        }
    }
}
