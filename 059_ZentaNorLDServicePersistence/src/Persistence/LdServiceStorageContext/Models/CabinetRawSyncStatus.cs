/*
 * Holds one row per cabinet sync job run: the server mod counters at start and finish, when the
 * job started and ended, document and job counts, and the session key. SaveChanges stamps
 * UpdatedUtc because the class implements IObjectWithUpdated.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public class CabinetRawSyncStatus : IObjectWithUpdated
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// FixedLength(11) agrees with the pattern: "NG-" plus eight letters or digits is 3 + 8 =
        /// 11 characters, as in NG-AB12CD34, stored as non-Unicode.
        /// </summary>
        [Required]
        [FixedLength(11)]
        [RegularExpression("^NG-[a-zA-Z0-9]{8}$")]
        [IsUnicode(false)]
        public string CabinetId { get; set; }

        [Required]
        public long Servermod { get; set; }

        [Required]
        public long StartServermod { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime SyncJobStartedUtc { get; set; }

        /// <summary>
        /// Not nullable, so it reads 0 in a row whose finish was never recorded, while the nullable
        /// SyncJobFinishedUtc stays null.
        /// </summary>
        public long FinishServermod { get; set; }

        [Column(TypeName = "datetime2")]
        public DateTime? SyncJobFinishedUtc { get; set; }

        public long DocumentsCount { get; set; }

        public long SynchronizeDocumentJobsCount { get; set; }

        [Required]
        public Guid SyncSessionKey { get; set; }

        [Required]
        [Column(TypeName = "datetime2")]
        public DateTime UpdatedUtc { get; set; }
    }
}
