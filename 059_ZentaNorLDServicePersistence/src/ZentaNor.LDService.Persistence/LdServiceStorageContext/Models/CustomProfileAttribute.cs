/*
 * Stores one value of a custom profile attribute on a document, tied to the attribute's definition
 * and positioned by Order.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public class CustomProfileAttribute : IObjectWithUpdated
    {
        #region -- properties --

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// Refers to Document.Id, the long identity key, not the 14-character Document.DocumentId
        /// string.
        /// </summary>
        public long DocumentId { get; set; }

        public int ProfileAttributeDefinitionId { get; set; }

        public short Order { get; set; }

        /// <summary>
        /// Carries no length attribute, so Value is left unbounded by this model.
        /// </summary>
        public string Value { get; set; }
        
        [Column(TypeName = "datetime2")]
        [Required]
        public DateTime UpdatedUtc { get; set; }

        #endregion //  -- properties --
        #region -- navigation properties --

        [ForeignKey("DocumentId")]
        public virtual Document Document { get; set; }

        [ForeignKey("ProfileAttributeDefinitionId")]
        public virtual ProfileAttributeDefinition Definition { get; set; }

        #endregion // --  navigation properties --
    }
}
