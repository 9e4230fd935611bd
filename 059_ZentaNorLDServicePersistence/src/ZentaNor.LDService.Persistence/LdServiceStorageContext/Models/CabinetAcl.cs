/*
 * Stores one access entry of a cabinet: the inherited Principal and flags plus a display name,
 * keyed by a database-generated identity.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public class CabinetAcl : AccessLevel, IObjectWithUpdated
    {
        #region -- properties --

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// Has no Required attribute, so the link to Cabinet is optional in the model.
        /// </summary>
        [FixedLength(11)]
        [RegularExpression(@"^NG-[a-zA-Z0-9]{8}$")]
        [IsUnicode(false)]
        public string CabinetId { get; set; }

        /// <summary>
        /// AllowEmptyStrings lets Name be "" but still rejects null.
        /// </summary>
        [StringLength(512)]
        [Required(AllowEmptyStrings = true)]
        public string Name { get; set; }

        [Column(TypeName = "datetime2")]
        [Required]
        public DateTime UpdatedUtc { get; set; }

        #endregion //  -- properties --

        #region -- navigation properties --

        [ForeignKey("CabinetId")]
        public virtual Cabinet Cabinet { get; set; }

        /// <summary>
        /// The inherited Principal string doubles as the foreign key, so each Principal value must
        /// match the key of a RepositoryGroup row.
        /// </summary>
        [ForeignKey("Principal")]
        public virtual RepositoryGroup RepositoryGroup { get; set; }

        #endregion // --  navigation properties --
    }
}
