/*
 * Maps one stored version of a document: its file path, size and write time, its name and
 * extension, authorship and timestamps, and whether it is official or locked. Rows are keyed by
 * the document Id together with VersionNumber, so one DocumentView owns many versions through its
 * Versions collection.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class DocumentVersionView
    {
        public const string ViewName = "DocumentVersionsView";

        /// <summary>
        /// Column Order places Id first and VersionNumber second in the composite key. Id also
        /// serves as the foreign key to Document, so it is supplied rather than generated.
        /// </summary>
        [Key]
        [Column(Order = 0)]
        public long Id { get; set; }

        [Key]
        [Column(Order = 1)]
        public int VersionNumber { get; set; }

        public int CreatedFrom { get; set; }

        public bool IsOfficial { get; set; }

        public bool IsLocked { get; set; }

        /// <summary>
        /// The unique index forbids two version rows that share the same FilePath.
        /// </summary>
        [Index(IsUnique = true)]
        [MaxLength(450)]
        public string FilePath { get; set; }

        public long FileSize { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime FileLastWriteTimeUtc { get; set; }

        [StringLength(1000)]
        public string Name { get; set; }

        [Required]
        public string Extension { get; set; }

        [StringLength(1000)]
        public string Description { get; set; }

        public string CreatedByGuid { get; set; }

        public string CreatedBy { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime CreatedUtc { get; set; }

        public string ModifiedByGuid { get; set; }

        public string ModifiedBy { get; set; }

        /// <summary>
        /// ModifiedUtc is a non-nullable DateTime without Required, so an unset value is
        /// DateTime.MinValue rather than null.
        /// </summary>
        [Column(TypeName = "datetime2")]
        public DateTime ModifiedUtc { get; set; }

        [StringLength(512)]
        public string FlexStoreId { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        [ForeignKey(nameof(Id))]
        public virtual DocumentView Document { get; set; }
    }
}
