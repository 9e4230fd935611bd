namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Contains information about email document attachment.
    /// </summary>
    [DataContract]
    public class EmailDocumentAttachmentInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmailDocumentAttachmentInfo"/> class.
        /// </summary>
        /// <param name="documentInfo">Document info.</param>
        /// <param name="emailNdAttachmentMetaData">Email nd attachment metadata.</param>
        public EmailDocumentAttachmentInfo(DocumentInfo documentInfo, EmailNdAttachmentMetaData emailNdAttachmentMetaData)
        {
            // Both values are stored as given, with no null check, so either property may be null.
            // The type has no parameterless constructor, so code must supply both values or go
            // through a deserializer.
            this.DocumentInfo = documentInfo;
            this.EmailNdAttachmentMetaData = emailNdAttachmentMetaData;
        }

        /// <summary>
        /// Gets or sets DocumentInfo.
        /// </summary>
        [DataMember]
        public DocumentInfo DocumentInfo { get; set; }

        /// <summary>
        /// Gets or sets EmailNdAttachmentMetaData.
        /// </summary>
        [DataMember]
        public EmailNdAttachmentMetaData EmailNdAttachmentMetaData { get; set; }
    }
}
