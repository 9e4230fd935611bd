/*
 * Holds a document's status flags in a one-to-one row that shares the document's primary key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public class DocumentMiscellaneous : IObjectWithUpdated
    {
        #region -- properties --

        /// <summary>
        /// Id is both the key and the foreign key to Document, and it is not generated. It must
        /// therefore equal the owning Document.Id, which EF can fill in from the Document
        /// navigation when both are added together.
        /// </summary>
        [Key]
        [ForeignKey("Document")]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public long Id { get; set; }

        public bool IsApproved { get; set; }

        public bool IsArchived { get; set; }

        public bool IsDeleted { get; set; }

        public bool IsExternal { get; set; }

        public bool IsSigned { get; set; }
        
        [Column(TypeName = "datetime2")]
        [Required]
        public DateTime UpdatedUtc { get; set; }
        
        #endregion //  -- properties --


        #region -- navigation properties --

        public virtual Document Document { get; set; }

        #endregion // --  navigation properties --

        /// <summary>
        /// Yields "Misc::42" for Id 42.
        /// </summary>
        public override string ToString()
        {
            return $"Misc::{Id}";
        }
    }
}
