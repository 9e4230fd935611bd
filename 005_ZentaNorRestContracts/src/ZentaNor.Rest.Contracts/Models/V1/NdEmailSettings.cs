/*
 * Email settings: the attachment name pattern and archive mode as raw strings, plus default
 * attributes reusing NdDocumentAttribute.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Contracts.Models.V1
{
    [DataContract]
    public class NdEmailSettings
    {
        [DataMember(Name = "attachmentNamePattern")]
        public string AttachmentNamePattern { get; set; }

        [DataMember(Name = "archiveMode")]
        public string ArchiveMode { get; set; }

        [DataMember(Name = "defaultAttributes")]
        public IEnumerable<NdDocumentAttribute> EmailDefaultAttributes { get; set; }
    }
}
