/*
 * Data contract that pairs one content item's standard attributes with its custom attributes,
 * serialized under the keys standardAttributes and customAttributes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdContentItemWithAttributes
    {
        [DataMember(Name = "customAttributes")]
        public IEnumerable<NdDocumentAttribute> CustomAttributes { get; set; }

        [DataMember(Name = "standardAttributes")]
        public NdDocumentStat StandardAttributes { get; set; }
    }
}
