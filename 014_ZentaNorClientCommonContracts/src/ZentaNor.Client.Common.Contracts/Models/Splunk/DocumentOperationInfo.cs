/*
 * Describes one document operation for logging: its type, document ID, version and version type,
 * retention period, echoing flag and a list of statuses. Json.NET writes the enums as names. The
 * status list uses an item converter, so each element is also written as a name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    [DataContract]
    public class DocumentOperationInfo
    {
        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        public DocumentOperationType OperationType { get; set; }

        [DataMember]
        public string DocumentId { get; set; }

        [DataMember]
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public IList<DocumentStatus> DocumentStatuses { get; set; }

        [DataMember]
        public int DocumentVersion { get; set; }

        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        public DocumentVersionType DocumentVersionType { get; set; }

        [DataMember]
        public int RetentionPeriod { get; set; }

        [DataMember]
        public bool IsEchoingTurnedOnForDocument { get; set; }
    }
}
