/*
 * Entity for one stored log entry: an identity key, a required level, timestamp and message,
 * optional cabinet and document references, and caller, exception and host details. The attributes
 * fix the column shapes: datetime2 for the timestamp, unbounded text for message, exception and
 * stack trace, and non-unique indexes on time, cabinet and document so entries can be filtered by
 * them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext.Models
{
    public class Log
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity), Index]
        public long Id { get; set; }

        [StringLength(512), Required]
        public string Level { get; set; }

        [Column(TypeName = "datetime2"), Required, Index]
        public DateTime Logged { get; set; }

        [MaxLength, Required]
        public string Message { get; set; }

        /// <summary>
        /// Both checks agree on size: "NG-" plus 8 alphanumerics is 11 characters, stored as
        /// non-Unicode fixed-length text. Null passes both checks.
        /// </summary>
        [FixedLength(11), RegularExpression("^NG-[a-zA-Z0-9]{8}$"), IsUnicode(false), Index(IsUnique = false)]
        public string CabinetId { get; set; }


        /// <summary>
        /// Three groups of four digits joined by two hyphens gives 4+1+4+1+4 = 14 characters, which
        /// matches the fixed length.
        /// </summary>
        [IsUnicode(false), FixedLength(14), RegularExpression("^\\d{4}-\\d{4}-\\d{4}$"), Index(IsUnique = false)]
        public string DocumentId { get; set; }

        [StringLength(512)]
        public string Logger { get; set; }

        [StringLength(512)]
        public string CallSite { get; set; }

        [MaxLength]
        public string Exception { get; set; }

        [MaxLength]
        public string StackTrace { get; set; }

        [StringLength(512)]
        public string ThreadId { get; set; }

        [StringLength(512)]
        public string UserName { get; set; }

        [StringLength(512)]
        public string MachineName { get; set; }

        [StringLength(40)]
        public string Application { get; set; }
    }
}
