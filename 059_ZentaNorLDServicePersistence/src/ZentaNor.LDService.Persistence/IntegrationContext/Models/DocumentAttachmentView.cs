/*
 * Entity for one document attachment read from the DocumentAttachmentsView view, linked to its
 * document.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class DocumentAttachmentView
    {
        public const string ViewName = "DocumentAttachmentsView";

        /// <summary>
        /// The key is the pair (Id, AttachmentType), in that column order. Id alone is the foreign
        /// key to the document, so one document holds at most one attachment of each type.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public long Id { get; set; }

        [Key]
        [Column(Order = 1)]
        [StringLength(446)]
        public string AttachmentType { get; set; }

        [Required]
        [StringLength(512)]
        public string AttachmentId { get; set; }

        /// <summary>
        /// Required with no length limit, so it maps to a max-length column.
        /// </summary>
        [Required]
        public string Extension { get; set; }

        public string Description { get; set; }

        public string Name { get; set; }

        [StringLength(450)]
        public string FilePath { get; set; }

        public long FileSize { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime FileLastWriteTimeUtc { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        [ForeignKey(nameof(Id))]
        public virtual DocumentView Document { get; set; }
    }
}
