/*
 * Represents an attachment of a Document, keyed by the document's Id plus AttachmentType, so each
 * document holds at most one attachment per type. It stores the file's path, size and last write
 * time, and SaveChanges stamps UpdatedUtc.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public class DocumentAttachment : IObjectWithUpdated
    {
        [Key]
        [Column(Order = 0)]
        public long Id { get; set; }

        /// <summary>
        /// 446 Unicode characters take 892 bytes; with the 8-byte Id the primary key stays within
        /// SQL Server's 900-byte index key limit.
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [StringLength(446)]
        public string AttachmentType { get; set; }

        [Required]
        [StringLength(512)]
        public string AttachmentId { get; set; }

        [Required]
        public string Extension { get; set; }

        public string Description { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 450 Unicode characters take 900 bytes, the index key limit. Because the index is unique,
        /// only one row may have a null FilePath.
        /// </summary>
        [StringLength(450)]
        [Index(IsUnique = true)]
        public string FilePath { get; set; }

        public long FileSize { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime FileLastWriteTimeUtc { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        [ForeignKey("Id")]
        public virtual Document Document { get; set; }
    }
}
