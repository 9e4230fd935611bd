/*
 * Entity Framework 6 context over a SQL Server Compact file kept under the user's local
 * application data folder. Each context builds its own SqlCeConnection and owns it, so disposing
 * the context closes that connection. Besides the DbSets, two static helpers run raw SQL on a
 * separate short-lived connection each: ExecuteReader streams rows and ExecuteScalar returns one
 * value. OnModelCreating maps all circuit-breaker activity types to one table and sets the keys of
 * the upload entities. The explicit IDbContext members forward to the DbContext methods of the
 * same names.
 */
using System;
using System.Data.Entity;
using System.IO;
using ZentaNor.SyncClient.Common.DAL.Models;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Data.Entity.Infrastructure;
using ZentaNor.DocumentUploader.DAL.Models;

namespace ZentaNor.SyncClient.Common.DAL
{
    public class NdSyncStorage : DbContext, INdSyncStorage
    {
        /// <summary>
        /// The doubled braces survive interpolation as a literal {0}, which GetDbConnection later
        /// fills with the database file path through String.Format.
        /// </summary>
        private static readonly string ConnectionStringFormat =
            $@"Data Source={{0}};Persist Security Info=False; Password='{"password"}'";

        private const string DatabaseName = @"NdSyncStorage.sdf";
        private const string DatabasePath = @"ZentaNor\ndSync\Database";

        /// <summary>
        /// contextOwnsConnection makes the context dispose the connection it was handed when the
        /// context itself is disposed.
        /// </summary>
        public NdSyncStorage()
            : base(GetDbConnection(), contextOwnsConnection: true)
        {
        }

        /// <summary>
        /// Checks only that the .sdf file exists. Through GetPathToDatabase, even this check
        /// creates the parent folder if it is missing.
        /// </summary>
        public static bool IsDatabaseCreated => File.Exists(GetFullPathToDatabase());

        public DbSet<ChangeCommand> ChangeCommands { get; set; }
        public DbSet<SyncItem> SyncItems { get; set; }
        public DbSet<SyncInfo> SyncInfos { get; set; }
        public DbSet<SyncContainerOperation> SyncContainerOperations { get; set; }
        public DbSet<NdContainer> NdContainers { get; set; }
        public DbSet<CheckedOutDocument> CheckedOutDocuments { get; set; }
        public DbSet<NotSyncedItem> NotSyncedItems { get; set; }
        public DbSet<RecentlySyncedDocument> RecentlySyncedDocuments { get; set; }

        // Suspicious activities
        public DbSet<CircuitBreakerSuspiciousActivity> SuspiciousActivities { get; set; }

        public DbSet<CircuitBreakerActivity> CircuitBreakerActivities { get; set; }

        public DbSet<CircuitBreakerActivityBase> AllCircuitBreakerActivities { get; set; }

        public DbSet<NdSyncUserInfo> NdSyncUserInfos { get; set; }
        public DbSet<NdSyncReplica> NdSyncReplicas { get; set; }
        public DbSet<AuthenticatedUserInfo> AuthenticatedUserInfo { get; set; }

        public DbSet<UploadEntity> MultipartUploads { get; set; }
        public DbSet<PartEntity> MultipartUploadParts { get; set; }

        private static string GetFullPathToDatabase()
        {
            return Path.Combine(GetPathToDatabase(), DatabaseName);
        }

        private static string GetPathToDatabase()
        {
            // The path resolves to LocalApplicationData\ZentaNor\ndSync\Database for the current
            // user.
            var databaseParentPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                DatabasePath);

            // Creating the folder here means every caller that builds the path or a connection
            // finds the directory in place, even before the database file exists.
            if (!Directory.Exists(databaseParentPath))
            {
                Directory.CreateDirectory(databaseParentPath);
            }

            return databaseParentPath;
        }

        /// <summary>
        /// An iterator: nothing runs until enumeration starts. The connection opens on the first
        /// MoveNext and is disposed when enumeration finishes or the enumerator is disposed. The
        /// sql text is built with CreateSqlStatement.
        /// </summary>
        internal static IEnumerable<DbDataReader> ExecuteReader(
            string sqlFormatter,
            params object[] args)
        {
            var sqlStatement = CreateSqlStatement(sqlFormatter, args);
            using (var connection = GetDbConnection())
            {
                using (var command = new SqlCeCommand(sqlStatement, connection))
                {
                    connection.Open();
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The same reader object is yielded for every row, so callers must
                            // read a row's values before moving on; keeping the items for later
                            // gives only the reader's current state.
                            yield return reader;
                        }
                    }
                }

                connection.Close();
            }
        }

        private static string CreateSqlStatement(
            string sqlFormatter,
            params object[] args)
        {
            // Only an explicit null skips formatting. Calling with no arguments gives an empty
            // array, so String.Format still runs and any literal braces in the SQL must be
            // doubled.
            if (args == null)
            {
                return sqlFormatter;
            }

            return String.Format(sqlFormatter, args);
        }

        /// <summary>
        /// Runs the statement on its own connection and returns the first column of the first row,
        /// as SqlCeCommand.ExecuteScalar does, for example a count from "SELECT COUNT(*) FROM {0}"
        /// with a table name as the argument.
        /// </summary>
        internal static object ExecuteScalar(
            string sqlFormatter,
            params object[] args)
        {
            var sqlStatement = CreateSqlStatement(sqlFormatter, args);
            using (var connection = GetDbConnection())
            {
                using (var command = new SqlCeCommand(sqlStatement, connection))
                {
                    connection.Open();
                    var result = command.ExecuteScalar();
                    connection.Close();
                    return result;
                }
            }
        }

        private static SqlCeConnection GetDbConnection()
        {
            return new SqlCeConnection(String.Format(
                ConnectionStringFormat, 
                GetFullPathToDatabase()));
        }

        /// <summary>
        /// Mapping the abstract base to "CircuitBreakerActivities" puts both derived types in that
        /// one table (Entity Framework's table-per-hierarchy), so the three activity DbSets query
        /// the same rows.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<CircuitBreakerActivityBase>()
                .ToTable("CircuitBreakerActivities");

            // The upload entities declare their key here through Id rather than by attribute.
            modelBuilder.Entity<UploadEntity>().HasKey(i => i.Id);
            modelBuilder.Entity<PartEntity>().HasKey(i => i.Id);
        }

        /// <summary>
        /// Explicit implementation, reachable only through an IDbContext reference; it returns the
        /// ordinary DbContext set for the entity type.
        /// </summary>
        DbSet<TEntity> IDbContext.Set<TEntity>()
        {
            return Set<TEntity>();
        }

        DbEntityEntry<TEntity> IDbContext.Entry<TEntity>(TEntity entity)
        {
            return Entry(entity);
        }
    }
}
