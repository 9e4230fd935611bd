/*
 * Wraps a document's versions, read from the docVersions key, as NdVersion items.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdVersionList
    {
        [DataMember(Name = "docVersions")]
        public List<NdVersion> Items { get; set; }
    }
}
