/*
 * Entity Framework 6 context for the service's SQL Server store: it maps the model classes to
 * tables, sets up relationships that attributes alone don't express, and wraps saving. The
 * connection string is decrypted once per process, and each default-constructed context owns a new
 * connection built from it. The static constructor registers a database initializer typed on the
 * migrations Configuration. SaveChanges stamps UpdatedUtc on added or modified IObjectWithUpdated
 * entries before writing, and rewrites validation failures into a readable message. ExecuteReader
 * is a separate path that runs raw SQL on its own connection, outside any context instance.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Migrations;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Attributes;
using System.Data.SqlClient;

namespace ZentaNor.LDService.Persistence.LdServiceStorageContext
{
    public class LdServiceStorageDbContext : DbContext
    {

        /// <summary>
        /// Entry states whose IObjectWithUpdated entities get UpdatedUtc stamped in SaveChanges;
        /// Deleted and Unchanged entries keep their stored value.
        /// </summary>
        private static readonly EntityState[] updateEntityState = new EntityState[]
        {
            EntityState.Added,
            EntityState.Modified
        };

        /// <summary>
        /// Decrypted on the first default construction and shared by every later context; Lazy's
        /// default mode is thread-safe, so concurrent first constructions run the decryption only
        /// once.
        /// </summary>
        private static readonly Lazy<string> decryptedConnectionString = new Lazy<string>(() => ConnectionStringProvider.GetDecryptedConnectionString("LdsConnectionString"));


        static LdServiceStorageDbContext()
        {
            // Runs once per AppDomain before the type is first used, so the initializer is
            // registered before any context touches the database.
            Database.SetInitializer(new MigrateDatabaseToLatestVersionDatabaseInitializer<LdServiceStorageDbContext, Configuration>());
        }

        /// <summary>
        /// Streams rows lazily: nothing opens until enumeration starts. Each yielded item is the
        /// same reader advanced to the next row, so callers must read its values before moving on
        /// and must not keep the items.
        /// </summary>
        public static IEnumerable<DbDataReader> ExecuteReader(string sqlFormatter, params object[] args)
        {
            // args is null only when null is passed explicitly; a call with no extra arguments
            // gets an empty array and still goes through string.Format, so literal braces in the
            // SQL must be doubled, as in "{{".
            string sql = (args != null) ? string.Format(sqlFormatter, args) : sqlFormatter;
            using (var connection = ConnectionStringProvider.GetDbConnection("LdsConnectionString"))
            {
                using (var command = new SqlCommand(sql, connection))
                {
                    connection.Open();
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read()) yield return reader;
                    }
                    // Reached only after every row is read; if enumeration is abandoned, the using
                    // blocks close the reader, command and connection when the enumerator is
                    // disposed.
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Passing true hands ownership of the new SqlConnection to the context, so disposing the
        /// context disposes the connection.
        /// </summary>
        public LdServiceStorageDbContext() :
            // ReSharper disable once AssignNullToNotNullAttribute
            base(new SqlConnection(decryptedConnectionString.Value), true)
        {
            // Keeps the larger of EF's timeout and the configured one, with null counting as 0.
            // With a configured 120 and no existing value the result is 120, and a lower
            // configured value never shortens an existing one.
            Database.CommandTimeout = Math.Max(Database.CommandTimeout ?? 0, EnvironmentHelper.DatabaseCommandTimeout);
        }

        /// <summary>
        /// Takes a connection string or name directly, bypassing the decrypted provider value, and
        /// applies the same timeout rule.
        /// </summary>
        protected LdServiceStorageDbContext(string connectionString)
            : base(connectionString)
        {
            Database.CommandTimeout = Math.Max(Database.CommandTimeout ?? 0, EnvironmentHelper.DatabaseCommandTimeout);
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Lets the custom IsUnicode and FixedLength attributes on model properties, such as
            // CabinetRawSyncStatus.CabinetId, take effect in the mapping.
            modelBuilder.Conventions.Add(new IsUnicodeAttributeConvention());
            modelBuilder.Conventions.Add(new FixedLengthAttributeConvention());

            // Cascade is off, so deleting a Repository that still has definitions fails on the
            // foreign key unless they are removed first; RepositoryGroup and its CabinetAcls below
            // behave the same way.
            modelBuilder.Entity<Repository>()
                .HasMany(r => r.ProfileAttributeDefinitions)
                .WithRequired(d => d.Repository)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<RepositoryGroup>()
                .HasMany(r => r.CabinetAcls)
                .WithRequired(d => d.RepositoryGroup)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Cabinet>()
                .HasRequired(c => c.Repository);

            modelBuilder.Entity<CabinetAcl>()
                .HasRequired(a => a.Cabinet);

            modelBuilder.Entity<Document>()
                .HasRequired(d => d.Cabinet);

            // One-to-zero-or-one: EmailProfile is the dependent and needs a Document, and deleting
            // the Document removes it. Miscellaneous below, and a definition's SyncSession, follow
            // the same pattern.
            modelBuilder.Entity<Document>()
                .HasOptional(d => d.EmailProfile)
                .WithRequired(e => e.Document)
                .WillCascadeOnDelete(true);

            modelBuilder.Entity<EmailProfileAttachment>()
                .HasRequired(a => a.EmailProfileAttribute);

            modelBuilder.Entity<Document>()
                .HasOptional(d => d.Miscellaneous)
                .WithRequired(e => e.Document)
                .WillCascadeOnDelete(true);

            modelBuilder.Entity<CustomProfileAttribute>()
                .HasRequired(a => a.Document);

            modelBuilder.Entity<CustomProfileAttribute>()
                .HasRequired(a => a.Definition);

            modelBuilder.Entity<Lookup>()
                .HasRequired(l => l.Definition);

            modelBuilder.Entity<LookupAccess>()
                .HasRequired(a => a.Lookup);

            modelBuilder.Entity<ProfileAttributeDefinition>()
                .HasOptional(d => d.SyncSession)
                .WithRequired(s => s.Definition)
                .WillCascadeOnDelete(true);

            modelBuilder.Entity<DocumentAcl>()
                .HasRequired(a => a.Document);

            modelBuilder.Entity<RepositoryGroup>()
                .HasRequired(u => u.Repository);

            modelBuilder.Entity<RepositoryGroupMember>()
                .HasRequired(m => m.Group);

            modelBuilder.Entity<RepositoryGroupMember>()
                .HasRequired(m => m.User);

            modelBuilder.Entity<DocumentLocation>()
                .HasRequired(l => l.Cabinet);

            // There is no navigation back from DocumentLocation, and cascade is off, so a location
            // referenced by any join row can't be deleted until those rows are removed.
            modelBuilder.Entity<DocumentDocumentLocation>()
                .HasRequired(ddl => ddl.DocumentLocation).WithMany().WillCascadeOnDelete(false);

            // Of CabinetSettings only Serialized is stored, in SettingsJson; the ignored
            // properties get no columns, so their values persist only through Serialized.
            modelBuilder.ComplexType<CabinetSettings>()
                .Ignore(p => p.StorageLocation)
                .Ignore(p => p.SyncSessionsRetentionPolicy)
                .Ignore(p => p.LogsRetentionPolicy)
                .Ignore(p => p.IsSynchronizationPaused)
                .Ignore(p => p.UseGlobalFilter)
                .Ignore(p => p.CustomFilter)
                .Property(p => p.Serialized)
                .HasColumnName("SettingsJson");

            // UserClaimsList likewise persists only its Serialized text, in ClaimsListJson, and
            // Capacity is left out of the mapping.
            modelBuilder.ComplexType<UserClaimsList>()
                .Ignore(e => e.Capacity)
                .Property(p => p.Serialized)
                .HasColumnName("ClaimsListJson");

            // RepositoryUser is an explicit join entity with its own RepositoryId and UserId keys,
            // which gives Repository and User each a RepositoryUsers collection.
            modelBuilder.Entity<RepositoryUser>()
                .HasRequired(ru => ru.Repository)
                .WithMany(r => r.RepositoryUsers)
                .HasForeignKey(ru => ru.RepositoryId);
            modelBuilder.Entity<RepositoryUser>()
                .HasRequired(ru => ru.User)
                .WithMany(u => u.RepositoryUsers)
                .HasForeignKey(ru => ru.UserId);

        }

        public override int SaveChanges()
        {
            // Stamps before base.SaveChanges so the timestamp is validated and written in the same
            // save; DateTime.UtcNow is read per entry, so entries saved together can differ by a
            // few ticks.
            foreach (var entity in ChangeTracker.Entries<IObjectWithUpdated>().Where(e => updateEntityState.Contains(e.State)))
            {
                entity.Entity.UpdatedUtc = DateTime.UtcNow;
            }

            try
            {
                return base.SaveChanges();
            }
            catch (DbEntityValidationException ex)
            {
                // Rebuilds the message as one header per failing entity, such as "Cabinet
                // validation errors:", followed by one line per error that shows the property's
                // current value.
                var errorMessages = new StringBuilder();

                foreach (var eve in ex.EntityValidationErrors)
                {
                    var entityName = eve.Entry.Entity.GetType().Name;
                    errorMessages.AppendLine($"{entityName} validation errors:");

                    foreach (var ve in eve.ValidationErrors)
                    {
                        var message = $"{ve.ErrorMessage} Value: '{eve.Entry.CurrentValues.GetValue<object>(ve.PropertyName)}'.";
                        errorMessages.AppendLine(message);
                    }
                }

                // The new exception carries only the composed text and the original's inner
                // exception, so callers read the details from its Message.
                throw new DbEntityValidationException(errorMessages.ToString(), ex.InnerException);
            }
        }

        /// <summary>
        /// Setting Deleted also attaches an untracked entity, so a stub with only its key set is
        /// enough to delete the row on the next SaveChanges.
        /// </summary>
        public virtual void SetDeletedState<TEntity>(TEntity entity) where TEntity : class
        {
            Entry(entity).State = EntityState.Deleted;
        }

        /// <summary>
        /// Flags one property for the UPDATE; an Unchanged entity becomes Modified, so SaveChanges
        /// then also stamps its UpdatedUtc if it is an IObjectWithUpdated.
        /// </summary>
        public virtual void SetIsModified<TEntity, TProperty>(TEntity entity, Expression<Func<TEntity, TProperty>> property) where TEntity : class
        {
            Entry(entity).Property(property).IsModified = true;
        }

        /// <summary>
        /// These sets and the helpers above are virtual, so a subclass, such as one built through
        /// the protected constructor, can override them.
        /// </summary>
        public virtual DbSet<Repository> Repositories { get; set; }

        public virtual DbSet<Cabinet> Cabinets { get; set; }

        public virtual DbSet<CabinetSyncStatus> CabinetSyncStatuses { get; set; }

        public virtual DbSet<Document> Documents { get; set; }

        public virtual DbSet<DocumentAttachment> DocumentAttachments { get; set; }

        public virtual DbSet<DocumentVersion> DocumentVersions { get; set; }

        public virtual DbSet<Log> Logs { get; set; }

        public virtual DbSet<Credentials> Credentials { get; set; }

        public virtual DbSet<HostSettings> HostSettings { get; set; }

        public virtual DbSet<ServiceSetting> ServiceSettings { get; set; }

        public virtual DbSet<ProfileAttributeDefinition> ProfileAttributeDefinitions { get; set; }

        public virtual DbSet<ServiceUser> ServiceUsers { get; set; }

        public virtual DbSet<ServiceCache> ServiceCache { get; set; }

        public virtual DbSet<User> Users { get; set; }

        public virtual DbSet<Lookup> Lookups { get; set; }

        public virtual DbSet<DocumentLocation> DocumentLocations { get; set; }

        public virtual DbSet<RepositoryUser> RepositoryUsers { get; set; }
    }
}
