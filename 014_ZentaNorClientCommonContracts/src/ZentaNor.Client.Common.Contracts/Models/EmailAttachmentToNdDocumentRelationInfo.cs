namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Contains information about relations between email attachment and ND document.
    /// </summary>
    [DataContract]
    public class EmailAttachmentToNdDocumentRelationInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmailAttachmentToNdDocumentRelationInfo"/> class.
        /// </summary>
        /// <param name="attachmentName">Attachment name.</param>
        public EmailAttachmentToNdDocumentRelationInfo(string attachmentName)
        {
            // AttachmentName has a private setter, so after construction only this constructor or
            // a deserializer can set it.
            this.AttachmentName = attachmentName;
            // The list starts empty so callers can add related documents straight away.
            // DataContractSerializer skips constructors when it deserializes, so a deserialized
            // instance holds whatever list the payload had, which may be null.
            this.NdDocumentsInfo = new List<EmailNdAttachmentMetaData>();
        }

        /// <summary>
        /// Gets AttachmentName.
        /// </summary>
        [DataMember]
        public string AttachmentName { get; private set; }

        /// <summary>
        /// Gets or sets NdDocumentsInfo.
        /// </summary>
        [DataMember]
        public List<EmailNdAttachmentMetaData> NdDocumentsInfo { get; set; }
    }
}
