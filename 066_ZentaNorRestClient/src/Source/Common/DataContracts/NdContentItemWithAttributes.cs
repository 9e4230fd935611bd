/*
 * Pairs a document's standard attributes with its list of custom attributes, serialized as
 * standardAttributes and customAttributes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO {

    [DataContract]
    public class NdContentItemWithAttributes {

        [DataMember(Name = "customAttributes")]
        public IEnumerable<NdDocumentAttribute> CustomAttributes { get; set; }

        [DataMember(Name = "standardAttributes")]
        public NdDocumentStat StandardAttributes { get; set; }
    }
}
