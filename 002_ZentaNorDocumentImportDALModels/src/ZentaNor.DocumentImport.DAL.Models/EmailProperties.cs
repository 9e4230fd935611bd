/*
 * Email metadata for an imported file entry: message and conversation identifiers, sender,
 * recipients, CC and subject strings, an optional sent date, and a list of attachment strings.
 */
using System;
using System.Collections.Generic;

namespace ZentaNor.DocumentImport.DAL.Models
{
    public class EmailProperties
    {
        public string MessageId { get; set; }

        public string Subject { get; set; }

        public string From { get; set; }

        public string To { get; set; }

        public string CC { get; set; }

        public DateTime? SentDate { get; set; }

        public string ConversationId { get; set; }

        public string EmlConversationId { get; set; }

        public IList<string> Attachments { get; set; }
    }
}
