/*
 * Data contract for one DLP entry: a Guid id, a name, an optional priority, a description, a
 * comment and a ResolutionSource value. DocumentInfo uses it both for a single classification
 * entry and for a list of policy entries.
 */
using ZentaNor.Rest.Contracts.Enums.V2;
using System;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class DlpEntryInfo
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public int? Priority { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public ResolutionSource ResolutionSource { get; set; }
        [DataMember]
        public string Comment { get; set; }
    }
}
