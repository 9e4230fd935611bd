/*
 * One page of parent-child lookup rows, with a count and a skipToken string taken from the
 * response.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{

    [DataContract]
    public class NdParentChildLookupList
    {

        [DataMember(Name = "count")]
        public int Count { get; set; }

        [DataMember(Name = "rows")]
        public IEnumerable<NdParentChildLookupItem> Items { get; set; }

        [DataMember(Name = "skipToken")]
        public string SkipToken { get; set; }
    }
}
