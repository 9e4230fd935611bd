/*
 * Maps a document location keyed by EnvelopeId, with a name, a Type and a nullable deleted flag.
 * Each row can point at another row of this same view as its Ancestor, through AncestorId, and at
 * a CabinetView through CabinetId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Enums;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class DocumentLocationView
    {
        public const string ViewName = "DocumentLocationsView";

        [Key]
        [IsUnicode(false)]
        [StringLength(512)]
        public string EnvelopeId { get; set; }

        /// <summary>
        /// The pattern is NG- plus eight letters or digits: 3+8 = 11 characters, matching
        /// FixedLength(11), e.g. NG-abcd1234.
        /// </summary>
        [FixedLength(11)]
        [RegularExpression("^NG-[a-zA-Z0-9]{8}$")]
        [IsUnicode(false)]
        public string CabinetId { get; set; }

        /// <summary>
        /// Validation rejects null but lets an empty string pass, so a location without a name is
        /// stored as empty text.
        /// </summary>
        [StringLength(2048)]
        [Required(AllowEmptyStrings = true)]
        public string Name { get; set; }

        [IsUnicode(false)]
        [StringLength(512)]
        public string AncestorId { get; set; }

        [IsUnicode(false)]
        [FixedLength(14)]
        [RegularExpression("^\\d{4}-\\d{4}-\\d{4}$")]
        public string LocationId { get; set; }

        /// <summary>
        /// This is nullable, so null is a third state beside true and false.
        /// </summary>
        public bool? IsDeleted { get; set; }

        public DocumentLocationType Type { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        [ForeignKey(nameof(CabinetId))]
        public virtual CabinetView Cabinet { get; set; }

        /// <summary>
        /// AncestorId is not Required, so a row may have no Ancestor at all.
        /// </summary>
        [ForeignKey(nameof(AncestorId))]
        public virtual DocumentLocationView Ancestor { get; set; }
    }
}
