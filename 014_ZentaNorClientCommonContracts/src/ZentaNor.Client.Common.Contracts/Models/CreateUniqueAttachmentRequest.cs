/*
 * Data contract for asking for an attachment file built from a source file under a desired name,
 * with flags for PDF conversion, PDF/A output and keeping markup.
 */
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class CreateUniqueAttachmentRequest
    {
        [DataMember]
        public string DesiredFileName { get; set; }

        [DataMember]
        public string SourceFileName { get; set; }

        [DataMember]
        public bool ConvertToPdf { get; set; }

        [DataMember]
        public bool IsPdfA { get; set; }

        [DataMember]
        public bool PreserveAttachmentMarkup { get; set; }
    }
}
