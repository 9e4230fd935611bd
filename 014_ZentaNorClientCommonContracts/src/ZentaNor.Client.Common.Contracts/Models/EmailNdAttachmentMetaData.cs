namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Contains information about ND document attachment.
    /// </summary>
    [DataContract]
    public class EmailNdAttachmentMetaData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmailNdAttachmentMetaData"/> class.
        /// </summary>
        /// <param name="documentId">Document id.</param>
        public EmailNdAttachmentMetaData(string documentId)
        {
            // DocumentId has a private setter, so it stays fixed after construction unless a
            // deserializer sets it. LocationContainerType is nullable, so an unset container type
            // is not the same as any StorageItemType value.
            this.DocumentId = documentId;
        }

        /// <summary>
        /// Gets DocumentId.
        /// </summary>
        [DataMember]
        public string DocumentId { get; private set; }

        /// <summary>
        /// Gets or sets LocationId.
        /// </summary>
        [DataMember]
        public string LocationId { get; set; }

        /// <summary>
        /// Gets or sets LocationName.
        /// </summary>
        [DataMember]
        public string LocationName { get; set; }

        /// <summary>
        /// Gets or sets LocationContainerType.
        /// </summary>
        [DataMember]
        public StorageItemType? LocationContainerType { get; set; }
    }
}
