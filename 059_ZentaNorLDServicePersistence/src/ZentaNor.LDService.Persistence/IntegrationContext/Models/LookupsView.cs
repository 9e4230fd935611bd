/*
 * Maps a lookup entry tied to one profile attribute definition. It holds a required Key, an
 * optional ParentKey, a description, default text, a closing time, hold and access options, and
 * its access rows in Access.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZentaNor.LDService.Persistence.IntegrationContext.Models
{
    public class LookupView
    {
        public const string ViewName = "LookupsView";

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public int ProfileAttributeDefinitionId { get; set; }

        /// <summary>
        /// ParentKey is optional, so null marks a row with no parent key. Key is required, and both
        /// are limited to 250 characters.
        /// </summary>
        [StringLength(250)]
        public string ParentKey { get; set; }

        [Required]
        [StringLength(250)]
        public string Key { get; set; }

        [StringLength(1000)]
        public string Description { get; set; }

        [StringLength(250)]
        public string Defaulting { get; set; }

        /// <summary>
        /// This is nullable, so null means no closing time is recorded.
        /// </summary>
        [Column(TypeName = "datetime2")]
        public DateTime? ClosedUtc { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }

        /// <summary>
        /// Hold and both access flags are nullable, so null stays distinct from false.
        /// </summary>
        public bool? Hold { get; set; }

        [StringLength(63)]
        public string LinkedUser { get; set; }

        public bool? AccessFilteredPermissions { get; set; }

        public bool? AccessForcePermissions { get; set; }

        [ForeignKey(nameof(ProfileAttributeDefinitionId))]
        public virtual ProfileAttributeDefinitionView Definition { get; set; }

        public virtual ICollection<LookupAccessView> Access { get; set; }
    }
}
