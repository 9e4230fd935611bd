/*
 * Describes a document that failed during an Outlook save. It holds the document's name split into
 * base name and extension, the Outlook message id, an error type, a link and a message.
 */
using ZentaNor.Client.Common.Contracts.Infrastructure;
using System.IO;
using System.Runtime.Serialization;

namespace ZentaNor.Client.Common.Contracts.Models
{
    [DataContract]
    public class DocumentError
    {
        /// <summary>
        /// The name is split once, at construction. For example, "Report.final.docx" gives the base
        /// name "Report.final", and FileNameNormalization supplies the extension without its dot.
        /// </summary>
        public DocumentError(string documentName, string outlookMessageId, SaveOutlookErrorType errorType)
        {
            DocumentName = documentName;
            OutlookMessageId = outlookMessageId;
            DocumentNameWithoutExtension = Path.GetFileNameWithoutExtension(documentName);
            DocumentExtension = FileNameNormalization.GetFileExtensionWithoutDot(documentName);
            ErrorType = errorType;
        }

        [DataMember]
        public string DocumentNameWithoutExtension { get; set; }
        [DataMember]
        public string DocumentExtension { get; set; }

        [DataMember]
        public string DocumentName { get; set; }
        [DataMember]
        public ErrorLink Link { get; set; }
        /// <summary>
        /// OutlookMessageId and ErrorType are excluded from serialization, so they exist only in
        /// the process that built the object.
        /// </summary>
        [IgnoreDataMember]
        public string OutlookMessageId { get; set; }
        [IgnoreDataMember]
        public SaveOutlookErrorType ErrorType { get; set; }
        [DataMember]
        public string ErrorMessage { get; set; }
    }
}
