/*
 * Records one attachment-saving attempt for logging: the target location ID, attachment name,
 * whether a match was found, and the match result as text.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models.Splunk
{
    [DataContract]
    public class EmailAttachmentSavingInfo
    {
        [DataMember]
        public string LocationId { get; set; }

        [DataMember]
        public string AttachmentName { get; set; }

        [DataMember]
        public bool IsMatchFound { get; set; }

        [DataMember]
        public string AttachMatchResult { get; set; }
    }
}
