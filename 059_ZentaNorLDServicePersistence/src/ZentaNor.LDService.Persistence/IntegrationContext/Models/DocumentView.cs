/*
 * Maps the central document row that the other document views refer to. It holds the formatted
 * text ids, version counts, authorship and timestamps. Its navigations lead to its cabinet, to its
 * one-to-one Miscellaneous and EmailProfile rows, and to collections of custom attributes, ACL
 * entries, versions, attachments, links and location join rows. Id is the database-generated
 * numeric key that child rows store as their DocumentId, or share as their own Id. DocumentId is
 * the separate formatted text id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class DocumentView
    {
        public const string ViewName = "DocumentsView";

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// This uses the same 4-4-4 digit pattern as DocumentLinksView.LinkedDocumentId, e.g.
        /// 1234-5678-9012, which is 14 characters.
        /// </summary>
        [Required]
        [IsUnicode(false)]
        [FixedLength(14)]
        [RegularExpression("^\\d{4}-\\d{4}-\\d{4}$")]
        public string DocumentId { get; set; }

        [FixedLength(11)]
        [RegularExpression("^NG-[a-zA-Z0-9]{8}$")]
        [IsUnicode(false)]
        public string CabinetId { get; set; }

        [Required]
        [IsUnicode(false)]
        [StringLength(512)]
        public string EnvelopeId { get; set; }

        public long ModificationNumber { get; set; }

        [Required]
        [StringLength(1000)]
        public string Name { get; set; }

        /// <summary>
        /// VersionsCount and OfficialVersion are stored columns. Nothing here derives them from the
        /// Versions collection, so keeping them in step is up to the code that writes them.
        /// </summary>
        public int VersionsCount { get; set; }

        public int OfficialVersion { get; set; }

        [Required]
        public string Extension { get; set; }

        public string CreatedByGuid { get; set; }

        public string CreatedBy { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime CreatedUtc { get; set; }

        public string ModifiedByGuid { get; set; }

        public string ModifiedBy { get; set; }

        [Column(TypeName = "datetime2")]
        public DateTime ModifiedUtc { get; set; }

        /// <summary>
        /// Neither one-to-one navigation has a ForeignKey here. The dependent views key on this
        /// document's Id instead, through their own Id.
        /// </summary>
        public virtual DocumentMiscellaneousView Miscellaneous { get; set; }

        public virtual EmailProfileAttributeView EmailProfile { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        [ForeignKey(nameof(CabinetId))]
        public virtual CabinetView Cabinet { get; set; }

        public virtual System.Collections.Generic.ICollection<CustomProfileAttributeView> CustomProfileAttributes { get; set; }

        public virtual System.Collections.Generic.ICollection<DocumentAclView> Acl { get; set; }

        public virtual System.Collections.Generic.ICollection<DocumentVersionView> Versions { get; set; }

        public virtual System.Collections.Generic.ICollection<DocumentAttachmentView> Attachments { get; set; }

        public virtual System.Collections.Generic.ICollection<DocumentLinksView> Links { get; set; }

        public virtual System.Collections.Generic.ICollection<DocumentDocumentLocationView>
            DocumentDocumentLocations { get; set; }

        /// <summary>
        /// Joins the parts with ::, e.g. DocumentView::1234-5678-9012::env1::NG-abcd1234. A null
        /// CabinetId concatenates as empty, which leaves a trailing ::.
        /// </summary>
        public override string ToString()
        {
            return "DocumentView::" + DocumentId + "::" + EnvelopeId + "::" + CabinetId;
        }
    }
}
