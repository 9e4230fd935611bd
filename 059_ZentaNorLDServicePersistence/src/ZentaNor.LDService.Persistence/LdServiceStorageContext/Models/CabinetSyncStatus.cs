/*
 * Records one synchronization job of a cabinet. It stores the SyncMod and purge counters and the
 * time at the start, the same values at the finish, and three document-job counts.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public class CabinetSyncStatus : IObjectWithUpdated
    {
        #region -- properties --

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// Refers to its cabinet only by this required id, with no navigation back. Cabinet in turn
        /// points at one status row through SyncStatusId.
        /// </summary>
        [FixedLength(11)]
        [RegularExpression(@"^NG-[a-zA-Z0-9]{8}$")]
        [IsUnicode(false)]
        [Required]
        public string CabinetId { get; set; }

        [Required]
        public long StartSyncMod { get; set; }

        [Column(TypeName = "datetime2")]
        [Required]
        public DateTime SyncJobStartedUtc { get; set; }

        /// <summary>
        /// The finish-side values are nullable, unlike the start-side ones, so a row can be saved
        /// with only the start filled in.
        /// </summary>
        public long? FinishSyncMod { get; set; }

        public long? StartPurgedServermod { get; set; }

        public long? FinishPurgedServermod { get; set; }
        
        [Column(TypeName = "datetime2")]
        public DateTime? SyncJobFinishedUtc { get; set; }
        
        public long SynchronizeDocumentJobsCount { get; set; }

        public long DeleteDocumentJobsCount { get; set; }

        public long PurgedDocumentJobsCount { get; set; }

        [Column(TypeName = "datetime2")]
        [Required]
        public DateTime UpdatedUtc { get; set; }

        #endregion //  -- properties --
    }
}
