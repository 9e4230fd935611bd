/*
 * Extends the document operation record with how an opening was triggered, where the obtain
 * process started, the obtain mode and cached-opening info. Json.NET writes each of these enums as
 * its name rather than its number.
 */
namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    using System.Runtime.Serialization;
    using Client.Common.Contracts.Models.ObtainDocument;
    using Client.Common.Contracts.Models.Splunk.Models;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    [DataContract]
    public class DocumentOpeningOperationInfo : DocumentOperationInfo
    {
        /// <summary>
        /// The constructor fixes OperationType to DocumentOpening, so callers need not set it,
        /// though it stays writable.
        /// </summary>
        public DocumentOpeningOperationInfo()
        {
            this.OperationType = DocumentOperationType.DocumentOpening;
        }

        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        public DocumentOpeningType DocumentOpeningType { get; set; }

        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        public ObtainProcessInitializedPlace ObtainProcessInitializedPlace { get; set; }

        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        public ObtainDocumentMode ObtainDocumentMode { get; set; }

        [DataMember]
        [JsonConverter(typeof(StringEnumConverter))]
        public CachedDocumentOpeningInfo CachedDocumentOpeningInfo { get; set; }
    }
}
