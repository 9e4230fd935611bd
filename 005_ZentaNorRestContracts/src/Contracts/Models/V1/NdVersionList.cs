/*
 * Holds a document's versions, read from and written to the "docVersions" member.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdVersionList
    {
        [DataMember(Name = "docVersions")]
        public List<NdVersion> Items { get; set; }
    }
}
