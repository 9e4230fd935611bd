/*
 * Wraps a sequence of NdLookupItem rows held in the "rows" member; Items stays null when that
 * member is absent.
 */
using ZentaNor.Rest.Contracts.Models.V1.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdLookupList
    {
        [DataMember(Name = "rows")]
        public IEnumerable<NdLookupItem> Items { get; set; }
    }
}
