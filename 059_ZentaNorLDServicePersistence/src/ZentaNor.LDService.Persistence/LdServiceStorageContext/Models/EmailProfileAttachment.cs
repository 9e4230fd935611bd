/*
 * Stores one attachment name of an email profile. It is linked through EmailProfileAttributeId,
 * whose value is the owning document's Id because EmailProfileAttribute shares that key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public class EmailProfileAttachment : IObjectWithUpdated
    {
        #region -- properties --

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long EmailProfileAttributeId { get; set; }

        /// <summary>
        /// Empty names are accepted and null is rejected.
        /// </summary>
        [Required(AllowEmptyStrings = true)]
        public string Name { get; set; }
        
        [Column(TypeName = "datetime2")]
        [Required]
        public DateTime UpdatedUtc { get; set; }

        #endregion //  -- properties --
        #region -- navigation properties --
        [ForeignKey("EmailProfileAttributeId")]
        public virtual EmailProfileAttribute EmailProfileAttribute { get; set; }
        #endregion // --  navigation properties --
    }
}
