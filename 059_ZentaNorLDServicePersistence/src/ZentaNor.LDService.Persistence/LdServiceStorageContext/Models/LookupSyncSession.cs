/*
 * Tracks a lookup synchronization session for a profile attribute definition, with a session Guid,
 * a count, a skip token, and start and finish times.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public class LookupSyncSession : IObjectWithUpdated
    {
        #region -- properties --

        /// <summary>
        /// The definition id serves as both the primary key and the foreign key, so each definition
        /// has at most one session row.
        /// </summary>
        [Key]
        [ForeignKey("Definition")]
        public int ProfileAttributeDefinitionId { get; set; }

        public Guid Key { get; set; }

        public int Count { get; set; }

        [StringLength(512)]
        public string SkipToken { get; set; }

        [Column(TypeName = "datetime2")]
        public DateTime StartedUtc { get; set; }

        /// <summary>
        /// Is nullable, unlike StartedUtc, so a row can be stored before a finish time exists.
        /// </summary>
        [Column(TypeName = "datetime2")]
        public DateTime? FinishedUtc { get; set; }
        
        [Column(TypeName = "datetime2")]
        [Required]
        public DateTime UpdatedUtc { get; set; }

        #endregion //  -- properties --
        #region -- navigation properties --

        public virtual ProfileAttributeDefinition Definition { get; set; }

        #endregion // --  navigation properties --
    }
}
