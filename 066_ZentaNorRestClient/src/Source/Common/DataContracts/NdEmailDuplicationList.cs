/*
 * Wraps the list of duplicate entries, each a type and an envId, under the JSON name list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdEmailDuplicationList
    {
        [DataMember(Name = "list")]
        public IEnumerable<NdEmailDuplicate> Items { get; set; }
    }
}
