namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// Contains Email Metadata.
    /// </summary>
    [DataContract]
    public class EmailMetadata
    {
        /// <summary>
        /// Gets or sets From.
        /// </summary>
        [DataMember(Name = "from", EmitDefaultValue = false)]
        public string From { get; set; }

        /// <summary>
        /// Gets or sets ToRecipients.
        /// </summary>
        [DataMember(Name = "to", EmitDefaultValue = false)]
        public string ToRecipients { get; set; }

        /// <summary>
        /// Gets or sets CcRecipients.
        /// </summary>
        [DataMember(Name = "cc", EmitDefaultValue = false)]
        public string CcRecipients { get; set; }

        /// <summary>
        /// Gets or sets BccRecipients.
        /// </summary>
        [DataMember(Name = "bcc", EmitDefaultValue = false)]
        public string BccRecipients { get; set; }

        /// <summary>
        /// Gets or sets Subject.
        /// </summary>
        [DataMember(Name = "subject", EmitDefaultValue = false)]
        public string Subject { get; set; }

        /// <summary>
        /// Gets or sets EmailId.
        /// </summary>
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public string EmailId { get; set; }

        /// <summary>
        /// Gets or sets Email Attachments information list.
        /// </summary>
        [DataMember(Name = "attachments", EmitDefaultValue = false)]
        public List<AttachmentInfo> Attachments { get; set; }

        /// <summary>
        /// Gets or sets ExchangeConversationId - exchange conversation id value provided by Email Platform.
        /// Not an email conversation, but a dialog ID from the provider's side (Microsoft).
        /// The parent iteration entity.
        /// </summary>
        [DataMember(Name = "conversationId", EmitDefaultValue = false)]
        public string ConversationId { get; set; }

        /// <summary>
        /// Gets or sets EmlConversationId - email thread or branch id.
        /// The common id of all iterations of an email.
        /// </summary>
        [DataMember(Name = "emlConversationId", EmitDefaultValue = false)]
        public string EmlConversationId { get; set; }
    }
}
