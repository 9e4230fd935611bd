/*
 * EF6 context over the legacy database, opened through the LegacyConnectionString connection and
 * exposing only the Docs table. IsExistAndNotEmpty lets callers check for legacy data without
 * failing when the database or the table is missing.
 */
namespace ZentaNor.LDService.Persistence.LegacyStorageContext
{
    using System.Data.Entity;
    using System.Data.Entity.Core;
    using System.Linq;

    using ZentaNor.LDService.Common;
    using ZentaNor.LDService.Common.Logger;

    using NLog;

    public class LegacyStorageDbContext : DbContext
    {
        private static readonly ILogger logger = LoggerProvider.Default.SyncService;

        static LegacyStorageDbContext()
        {
            // A null initializer means EF never creates, checks or migrates this database, so the
            // schema must already exist.
            Database.SetInitializer<LegacyStorageDbContext>(null);
        }

        public static bool IsExistAndNotEmpty()
        {
            using (var context = new LegacyStorageDbContext())
            {
                if (!context.Database.Exists())
                {
                    logger.Debug("LD Server 1.0 database does not exist.");
                    return false;
                }
                    
                try
                {
                    // A missing Docs table shows up only when this query runs, as the exception
                    // caught below.
                    return context.Docs.Any();
                }
                catch (EntityCommandExecutionException)
                {
                    logger.Debug("LD Server 1.0 [dbo].[Docs] table does not exist.");
                    return false;
                }
            }
        }

        public LegacyStorageDbContext()
            : base(ConnectionStringProvider.GetDbConnection("LegacyConnectionString"), true)
        {
        }

        public virtual DbSet<Doc> Docs { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // EF treats docID as fixed-length non-Unicode and the two strings below as
            // non-Unicode.
            modelBuilder.Entity<Doc>()
                .Property(e => e.docID)
                .IsFixedLength()
                .IsUnicode(false);

            modelBuilder.Entity<Doc>()
                .Property(e => e.envUrl)
                .IsUnicode(false);

            modelBuilder.Entity<Doc>()
                .Property(e => e.profile)
                .IsUnicode(false);
        }
    }
}
