/*
 * Maps a document row that has a database-generated long Id as primary key and a formatted
 * DocumentId that is unique within its cabinet. Child rows such as versions, ACL entries and
 * custom attributes point back at the long Id. The one-to-one Miscellaneous and EmailProfile rows
 * use that Id as their own key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public class Document : IObjectWithUpdated
    {
        #region -- constants --

        /// <summary>
        /// Names the composite unique index that DocumentId and CabinetId both join, in that order.
        /// </summary>
        private const string DocumentIdCabinetIdUniqueIndex = "IU_DocumentIdCabinetId";

        #endregion
        #region -- properties --

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
        /// <summary>
        /// Four digits, a dash, four digits, a dash and four digits make 4 + 1 + 4 + 1 + 4 = 14
        /// characters, matching FixedLength(14). The value must be unique together with CabinetId,
        /// so 1234-5678-9012 can appear in two cabinets but only once in each.
        /// </summary>
        [Required]
        [Index(DocumentIdCabinetIdUniqueIndex, IsUnique = true, Order = 0)]
        [FixedLength(14)]
        [RegularExpression(@"^\d{4}-\d{4}-\d{4}$")]
        [IsUnicode(false)]
        public string DocumentId { get; set; }

        /// <summary>
        /// The extra single-column index covers queries by cabinet alone, which the composite index
        /// leads with DocumentId and does not serve first.
        /// </summary>
        [Index]
        [Index(DocumentIdCabinetIdUniqueIndex, IsUnique = true, Order = 1)]
        [FixedLength(11)]
        [RegularExpression(@"^NG-[a-zA-Z0-9]{8}$")]
        [IsUnicode(false)]
        public string CabinetId { get; set; }

        /// <summary>
        /// Has the same 512-character non-Unicode shape as the DocumentLocation key, but no foreign
        /// key ties the two here.
        /// </summary>
        [Required]
        [StringLength(512)]
        [IsUnicode(false)]
        public string EnvelopeId { get; set; }

        public long SyncMod { get; set; }

        public long ModificationNumber { get; set; }

        [StringLength(1000)]
        public string Name { get; set; }

        public int VersionsCount { get; set; }

        public int OfficialVersion { get; set; }

        public long Size { get; set; }
        [Required]
        public string Extension { get; set; }

        public string CreatedByGuid { get; set; }

        public string CreatedBy { get; set; }
        [Column(TypeName = "datetime2")]
        [Required]
        public DateTime CreatedUtc { get; set; }

        public string ModifiedByGuid { get; set; }

        public string ModifiedBy { get; set; }
        /// <summary>
        /// Is non-nullable despite lacking Required, so a never-set value saves as
        /// DateTime.MinValue, which datetime2 can hold.
        /// </summary>
        [Column(TypeName = "datetime2")]
        public DateTime ModifiedUtc { get; set; }

        /// <summary>
        /// Has its own index, so queries filtering on UpdatedUtc need not scan the table.
        /// </summary>
        [Required]
        [Index]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        #endregion //  -- properties --
        #region -- navigation properties --

        public virtual DocumentMiscellaneous Miscellaneous { get; set; }

        public virtual EmailProfileAttribute EmailProfile { get; set; }

        [ForeignKey("CabinetId")]
        public virtual Cabinet Cabinet { get; set; }

        public virtual ICollection<CustomProfileAttribute> CustomProfileAttributes { get; set; }

        public virtual ICollection<DocumentAcl> Acl { get; set; }

        public virtual ICollection<DocumentVersion> Versions { get; set; }

        public virtual ICollection<DocumentAttachment> Attachments { get; set; }
        
        public virtual ICollection<DocumentLink> Links { get; set; }
        
        public virtual ICollection<DocumentDocumentLocation> DocumentDocumentLocations { get; set; }

        #endregion // --  navigation properties --

        /// <summary>
        /// Yields, for example, "Document::1234-5678-9012::&lt;EnvelopeId&gt;::NG-Ab12Cd34".
        /// </summary>
        public override string ToString()
        {
            return "Document::" + DocumentId + "::" + EnvelopeId + "::" + CabinetId;
        }
    }
}
