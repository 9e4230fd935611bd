/*
 * Plain settable data about one email: identifiers, sent date, subject, conversation ids, address
 * lines as strings and a list of attachments; nothing here fills in or checks them.
 */
using System;
using System.Collections.Generic;

namespace ZentaNor.EmailData.Contracts.Models
{
    public class EmailInfo
    {
        public string MessageId { get; set; }

        public DateTime? SentDate { get; set; }

        public string Subject { get; set; }

        public string ConversationId { get; set; }

        public string EmlConversationId { get; set; }

        public string From { get; set; }

        public string To { get; set; }

        public string CC { get; set; }

        public string BCC { get; set; }

        public IList<EmailAttachmentInfo> Attachments { get; set; }
    }
}
