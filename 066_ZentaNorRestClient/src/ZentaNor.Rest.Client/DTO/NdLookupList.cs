/*
 * Wraps lookup items, read from the rows key, as the enumerable Items.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdLookupList
    {
        [DataMember(Name = "rows")]
        public IEnumerable<NdLookupItem> Items { get; set; }
    }
}
