/*
 * Stores one access entry of a document. It joins the inherited Principal and flags to a document
 * through Document.Id, the long identity key, not the formatted DocumentId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public class DocumentAcl : AccessLevel, IObjectWithUpdated
    {
        #region -- properties --

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long DocumentId { get; set; }

        /// <summary>
        /// A plain flag stored with the entry; nothing in this class sets or reads it.
        /// </summary>
        public bool CabinetDefault { get; set; }

        [Column(TypeName = "datetime2")]
        [Required]
        public DateTime UpdatedUtc { get; set; }

        #endregion //  -- properties --

        #region -- navigation properties --

        [ForeignKey("DocumentId")]
        public virtual Document Document { get; set; }

        #endregion // --  navigation properties --
    }
}
