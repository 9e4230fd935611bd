/*
 * Holds email settings as public fields: an attachment naming pattern, an archive mode string and
 * the attributes listed under defaultAttributes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZentaNor.Rest.Client.DTO
{
    [DataContract]
    public class NdEmailSettings
    {
        [DataMember(Name = "attachmentNamePattern")]
        public string AttachmentNamePattern;

        [DataMember(Name = "archiveMode")]
        public string ArchiveMode;

        [DataMember(Name = "defaultAttributes")]
        public IEnumerable<NdDocumentAttribute> EmailDefaultAttributes;
    }
}
