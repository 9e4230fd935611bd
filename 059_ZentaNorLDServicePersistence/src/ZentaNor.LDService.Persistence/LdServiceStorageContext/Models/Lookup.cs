/*
 * Maps one lookup entry that belongs to a profile attribute definition, optionally under a parent
 * key, with descriptive fields and per-principal access rows. A composite unique index keeps each
 * key distinct within its parent and definition. Every row also carries a sync session Guid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public class Lookup : IObjectWithUpdated
    {
        /// <summary>
        /// Names the unique index spanning Key, ParentKey and ProfileAttributeDefinitionId, in the
        /// column order their Order values 0, 1 and 2 give.
        /// </summary>
        private const string LookupKeyParentKeyProfileAttributeDefinitionIdUniqueIndex = "IU_LookupKeyParentKeyDefinitionId";

        #region -- properties --

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// With Key, ParentKey and definition as the unique triple, entries ("A", "X", 5) and ("A",
        /// "Y", 5) can coexist, but a second ("A", "X", 5) is rejected.
        /// </summary>
        [Index(LookupKeyParentKeyProfileAttributeDefinitionIdUniqueIndex, IsUnique = true, Order = 2)]
        public int ProfileAttributeDefinitionId { get; set; }

        [Index(LookupKeyParentKeyProfileAttributeDefinitionIdUniqueIndex, IsUnique = true, Order = 1)]
        [StringLength(250)]
        public string ParentKey { get; set; }

        [Index(LookupKeyParentKeyProfileAttributeDefinitionIdUniqueIndex, IsUnique = true, Order = 0)]
        [StringLength(250)]
        [Required]
        public string Key { get; set; }

        [StringLength(1000)]
        public string Description { get; set; }

        [StringLength(250)]
        public string Defaulting { get; set; }

        /// <summary>
        /// These nullable flags keep a third state, no value, besides true and false.
        /// </summary>
        public bool? Hold { get; set; }

        [StringLength(63)]
        [IsUnicode(false)]
        public string LinkedUser { get; set; }

        [Column(TypeName = "datetime2")]
        public DateTime? ClosedUtc { get; set; }

        public bool? AccessFilteredPermissions { get; set; }

        public bool? AccessForcePermissions { get; set; }

        [Required]
        public Guid SyncSessionKey { get; set; }

        [Column(TypeName = "datetime2")]
        [Required]
        public DateTime UpdatedUtc { get; set; }

        #endregion //  -- properties --

        #region -- navigation properties --

        [ForeignKey("ProfileAttributeDefinitionId")]
        public virtual ProfileAttributeDefinition Definition { get; set; }

        public virtual ICollection<LookupAccess> Access { get; set; }
        #endregion // --  navigation properties --
    }
}
