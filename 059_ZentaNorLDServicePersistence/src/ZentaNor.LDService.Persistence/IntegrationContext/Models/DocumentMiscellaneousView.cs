/*
 * Maps per-document status flags (approved, archived, deleted, external, signed) in a one-to-one
 * row that shares its key with DocumentView and is reached from it as Miscellaneous.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class DocumentMiscellaneousView
    {
        public const string ViewName = "DocumentMiscellaneousView";

        /// <summary>
        /// Id is both the key and the foreign key to Document, and it is not generated. It must
        /// therefore be set to the owning document's Id before saving.
        /// </summary>
        [Key]
        [ForeignKey(nameof(Document))]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Id { get; set; }

        public bool IsApproved { get; set; }

        public bool IsArchived { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsExternal { get; set; }

        public bool IsSigned { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        public virtual DocumentView Document { get; set; }

        /// <summary>
        /// For Id 42 this gives DocumentMiscellaneousView::42.
        /// </summary>
        public override string ToString() => $"{ViewName}::{Id}";
    }
}
