/*
 * Maps the email header fields stored for a document (subject, sender, recipients, copy list and
 * message id), one row per document, with a collection of attachment rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class EmailProfileAttributeView
    {
        public const string ViewName = "EmailProfileAttributesView";

        /// <summary>
        /// The key is shared: Id equals the owning DocumentView's Id, here named by a string rather
        /// than nameof. It is not generated, so it must be set before insert.
        /// </summary>
        [Key]
        [ForeignKey("Document")]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Id { get; set; }

        public string Subject { get; set; }

        public string From { get; set; }

        public string To { get; set; }

        public string Cc { get; set; }

        public string EmailId { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        public virtual ICollection<EmailProfileAttachmentView> Attachments { get; set; }

        public virtual DocumentView Document { get; set; }

        /// <summary>
        /// For Id 42 this gives Email::42.
        /// </summary>
        public override string ToString() => $"Email::{Id}";
    }
}
