/*
 * Maps a location node keyed by its EnvelopeId string. Nodes form a tree through AncestorId, which
 * points at another location's EnvelopeId. Each node optionally belongs to a cabinet and has a
 * Type from DocumentLocationType.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Enums;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public class DocumentLocation : IObjectWithUpdated
    {
        #region -- properties --

        [Key]
        [StringLength(512)]
        [IsUnicode(false)]
        public string EnvelopeId { get; set; }

        [FixedLength(11)]
        [RegularExpression(@"^NG-[a-zA-Z0-9]{8}$")]
        [IsUnicode(false)]
        public string CabinetId { get; set; }

        /// <summary>
        /// Empty names are allowed and null is not, with 2048 characters as the upper bound.
        /// </summary>
        [StringLength(2048)]
        [Required(AllowEmptyStrings = true)]
        public string Name { get; set; }

        /// <summary>
        /// Has the same 512-character shape as EnvelopeId because it holds another row's key; a
        /// null value leaves the row without an Ancestor.
        /// </summary>
        [StringLength(512)]
        [IsUnicode(false)]
        public string AncestorId { get; set; }

        /// <summary>
        /// Uses the same 14-character digit pattern as Document.DocumentId.
        /// </summary>
        [FixedLength(14)]
        [RegularExpression(@"^\d{4}-\d{4}-\d{4}$")]
        [IsUnicode(false)]
        public string LocationId { get; set; }


        /// <summary>
        /// Is nullable, so a row can hold true, false or no value.
        /// </summary>
        public bool? IsDeleted { get; set; }

        public DocumentLocationType Type { get; set; }

        [Column(TypeName = "datetime2")]
        [Required]
        public DateTime UpdatedUtc { get; set; }

        #endregion //  -- properties --

        #region -- navigation properties --

        [ForeignKey("CabinetId")]
        public virtual Cabinet Cabinet { get; set; }

        [ForeignKey("AncestorId")]
        public virtual DocumentLocation Ancestor { get; set; }

        #endregion // --  navigation properties --
    }
}
