/*
 * Holds a document's email header fields in a one-to-one row that shares the document's primary
 * key, with its attachment names kept as child rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public class EmailProfileAttribute : IObjectWithUpdated
    {
        #region -- properties --

        /// <summary>
        /// Is not generated: Id must equal the owning Document.Id, which EF can fill in from the
        /// Document navigation.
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
        [Column(TypeName = "datetime2")]
        [Required]
        public DateTime UpdatedUtc { get; set; }

        #endregion //  -- properties --

        #region -- navigation properties --

        public virtual ICollection<EmailProfileAttachment> Attachments { get; set; }

        public virtual Document Document { get; set; }

        #endregion // --  navigation properties --
        
        /// <summary>
        /// Yields "Email::42" for Id 42.
        /// </summary>
        public override string ToString()
        {
            return $"Email::{Id}";
        }
    }
}
