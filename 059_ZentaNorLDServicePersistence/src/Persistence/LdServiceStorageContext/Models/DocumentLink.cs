/*
 * Links a stored Document, by its numeric DocumentId, to another document named by
 * LinkedDocumentId, which is plain text rather than a foreign key. The class doesn't implement
 * IObjectWithUpdated, so SaveChanges leaves UpdatedUtc to the caller.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public class DocumentLink
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long DocumentId { get; set; }

        [Required]
        [IsUnicode(false)]
        [StringLength(512)]
        public string LinkedDocumentId { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        [ForeignKey("DocumentId")]
        public virtual Document Document { get; set; }
    }
}
