/*
 * Email details of a document: message and conversation ids, subject, sender and recipients as
 * strings, and its attachments.
 */
using System.Collections.Generic;

namespace ZentaNor.Rest.Contracts.Models.V2
{
	public class EmailInformation
    {
        public string MessageId { get; set; }
        /// <summary>
        /// Nullable long, so it may be absent.
        /// </summary>
        public long? EmId { get; set; }
        public string Subject { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public string ConversationId { get; set; }
        public string EmlConversationId { get; set; }
        public IList<EmailAttachment> Attachments { get; set; }
    }
}
