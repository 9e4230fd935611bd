/*
 * Maps a link from a document, identified by its numeric DocumentId, to another document named by
 * its formatted text id. DocumentView.Links collects these rows.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class DocumentLinksView
    {
        public const string ViewName = "DocumentLinksView";

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long DocumentId { get; set; }

        /// <summary>
        /// The pattern is four digits, a dash, four digits, a dash, four digits, e.g.
        /// 1234-5678-9012. That is 4+1+4+1+4 = 14 characters, which agrees with FixedLength(14).
        /// </summary>
        [Required]
        [IsUnicode(false)]
        [FixedLength(14)]
        [RegularExpression("^\\d{4}-\\d{4}-\\d{4}$")]
        public string LinkedDocumentId { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        [ForeignKey(nameof(DocumentId))]
        public virtual DocumentView Document { get; set; }
    }
}
