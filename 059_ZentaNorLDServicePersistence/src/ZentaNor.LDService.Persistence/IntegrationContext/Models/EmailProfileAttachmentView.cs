/*
 * Maps one attachment name listed on an email profile. Many rows point to one
 * EmailProfileAttributeView through EmailProfileAttributeId, and that view's Attachments
 * collection gathers them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class EmailProfileAttachmentView
    {
        public const string ViewName = "EmailProfileAttachmentView";

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long EmailProfileAttributeId { get; set; }

        /// <summary>
        /// Validation fails on null, but an empty name is accepted.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        public string Name { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        [ForeignKey("EmailProfileAttributeId")]
        public virtual EmailProfileAttributeView EmailProfileAttribute { get; set; }
    }
}
