/*
 * Data contract for an email: sender, the to, cc and bcc recipients each as one string, subject,
 * identifiers and attachment entries. Every member has EmitDefaultValue = false, so a null string
 * or a null attachment list is left out of the serialized output instead of being written as null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace ZentaNor.DocumentImport.Models
{
    [DataContract]
    internal class EmailMetadata
    {
        [DataMember(Name = "from", EmitDefaultValue = false)]
        public string From { get; set; }

        [DataMember(Name = "to", EmitDefaultValue = false)]
        public string ToRecipients { get; set; }

        [DataMember(Name = "cc", EmitDefaultValue = false)]
        public string CcRecipients { get; set; }

        [DataMember(Name = "bcc", EmitDefaultValue = false)]
        public string BccRecipients { get; set; }

        [DataMember(Name = "subject", EmitDefaultValue = false)]
        public string Subject { get; set; }

        [DataMember(Name = "id", EmitDefaultValue = false)]
        public string EmailId { get; set; }

        /// <summary>
        /// Only null counts as the default here, so an empty list is still written as an empty
        /// array; each entry carries just a name.
        /// </summary>
        [DataMember(Name = "attachments", EmitDefaultValue = false)]
        public List<EmailAttachmentMetadata> Attachments { get; set; }

        [DataMember(Name = "conversationId", EmitDefaultValue = false)]
        public string ConversationId { get; set; }

        [DataMember(Name = "emlConversationId", EmitDefaultValue = false)]
        public string EmlConversationId { get; set; }
    }
}
