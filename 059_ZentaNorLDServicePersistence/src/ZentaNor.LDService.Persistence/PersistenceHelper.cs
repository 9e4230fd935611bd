/*
 * Startup database helpers. One method initializes the three storage contexts in a fixed order.
 * Another formats a SQL batch that adds a placeholder view in the Integration schema when it is
 * missing. The last creates a context's database from its connection string when that database
 * does not exist yet.
 */
using System.Data.Entity;
using System.Data.SqlClient;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Persistence.IntegrationContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.AuditStorageContext;
using EnsureThat;

namespace ZentaNor.LDService.Persistence
{
    public static class PersistenceHelper
    {
        /// <summary>
        /// The {0} slot appears twice, so one view name fills both the OBJECT_ID existence check
        /// and the CREATE VIEW. The placeholder body selects a single constant column.
        /// </summary>
        private const string QueryCreateViewIfNotExist = @"IF NOT EXISTS(SELECT * FROM sys.views WHERE object_id = OBJECT_ID(N'[Integration].[{0}]'))
              EXEC dbo.sp_executesql @statement = N'CREATE View [Integration].[{0}] AS SELECT 1 AS [Column];'";

        public static void InitializeDatabase(bool force)
        {
            using (var dbContext = new LdServiceStorageDbContext())
            {
                // With force true, initialization runs again even if it has already run for this
                // context type in the process.
                dbContext.Database.Initialize(force);
            }

            using (var dbContext = new IntegrationDbContext())
            {
                dbContext.Database.Initialize(force);
            }
            using (var dbContext = new AuditStorageDbContext())
            {
                dbContext.Database.Initialize(force);
            }
        }

        public static string GetCreateViewIfNotExistSql(string viewName)
        {
            return string.Format(QueryCreateViewIfNotExist, viewName);
        }

        public static bool CreateDatabaseIfNotExists([NotNull] this DbContext context)
        {
            Ensure.That(context, "context").IsNotNull();
            // Returns false when the database already exists and true after creating it.
            if (context.Database.Exists())
            {
                return false;
            }

            var connectionString = new SqlConnectionStringBuilder(context.Database.Connection.ConnectionString);
            var databaseName = connectionString.InitialCatalog;
            // Clearing the catalog makes the connection open on the server's default database,
            // because the target database does not exist yet.
            connectionString.InitialCatalog = string.Empty;

            // Closing brackets are doubled so the name stays inside the bracketed identifier, e.g.
            // a]b becomes [a]]b].
            using (var connection = new SqlConnection(connectionString.ToString()))
            using (var sqlCommand = new SqlCommand($"CREATE DATABASE [{databaseName.Replace("]", "]]")}] COLLATE {EnvironmentHelper.DatabaseCollation}", connection))
            {
                connection.Open();
                sqlCommand.ExecuteNonQuery();
                connection.Close();
            }

            // Drops pooled SqlClient connections, so later opens start fresh connections to the
            // new database.
            SqlConnection.ClearAllPools();
            return true;
        }
    }
}
