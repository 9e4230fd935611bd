/*
 * The Entity Framework 6 context and row type for the audit table. The database is created on
 * first use if it does not exist.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.SqlClient;
using ZentaNor.LDService.Common;

namespace ZentaNor.LDService.Persistence.AuditStorageContext
{
    /// <summary>
    /// The audit database ("AuditDb"): the NLog "Audit" target writes the dashboard users' actions into AuditLogs.
    /// </summary>
    public class AuditStorageDbContext : DbContext
    {
        /// <summary>
        /// Runs once per application domain before first use. An existing database is used as it
        /// is, with no schema update.
        /// </summary>
        static AuditStorageDbContext()
        {
            Database.SetInitializer(new CreateDatabaseIfNotExists<AuditStorageDbContext>());
        }

        /// <summary>
        /// The true argument gives the context ownership of the connection, so disposing the
        /// context also disposes the connection.
        /// </summary>
        public AuditStorageDbContext()
            : base(new SqlConnection(ConnectionStringProvider.GetDecryptedConnectionString("AuditDb")), true)
        {
        }

        public virtual DbSet<AuditLog> AuditLogs { get; set; }
    }

    public class AuditLog
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// datetime2 avoids the narrower range of SQL datetime, which rejects years before 1753.
        /// </summary>
        [Column(TypeName = "datetime2"), Required]
        public DateTime Logged { get; set; }

        [StringLength(512)]
        public string UserName { get; set; }

        [StringLength(512)]
        public string EventType { get; set; }

        /// <summary>
        /// MaxLength without a number maps the property to an unlimited (max) column.
        /// </summary>
        [MaxLength]
        public string Message { get; set; }
    }
}
