/*
 * Static helpers the installer UI runs against the SQL Server storage database. They test a
 * connection, write one encrypted connection string under several entry names, save service
 * settings and replace the stored service users. They also look up logins, users, role membership,
 * server edition and collation, grant read/write roles, and classify SqlException errors. Database
 * calls either open their own connection or context, or run through a DbContext the caller passes
 * in and owns. The only shared state is a lazily built DataSource and a fixed list of error
 * numbers.
 */
namespace ZentaNor.LDService.InstallerUI.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.Entity;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Windows;
    using EnsureThat;
    using Microsoft.Data.ConnectionUI;
    using ZentaNor.LDService.Common;
    using ZentaNor.LDService.Common.Annotations;
    using ZentaNor.LDService.Common.Models;
    using ZentaNor.LDService.InstallerUI.Properties;
    using ZentaNor.LDService.Persistence;
    using ZentaNor.LDService.Persistence.LdServiceStorageContext;
    using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;

    internal static class DatabaseHelper
    {
        /// <summary>
        /// SqlException.Number values that IsNonRecoverableSqlError treats as non-recoverable.
        /// </summary>
        private const int MsSqlServer2 = 2;
        private const int MsSqlServer53 = 53;
        private const int MsSqlServer1225 = 1225;
        private const int MsSqlServer17142 = 17142;
        private const int MsSqlServer18456 = 18456;

        #region Fields

        /// <summary>
        /// Searched linearly by IsNonRecoverableSqlError; adding a number here makes that error
        /// count as non-recoverable.
        /// </summary>
        private static readonly int[] nonRecoverableSqlError =
        {
            MsSqlServer2,
            MsSqlServer53,
            MsSqlServer1225,
            MsSqlServer17142,
            MsSqlServer18456
        };

        /// <summary>
        /// Built on the first read of SqlDataProviderDataSource and reused afterwards;
        /// Lazy&lt;T&gt; created from a factory alone is thread-safe by default.
        /// </summary>
        private static readonly Lazy<DataSource> sqlDataProviderDataSource =
            new Lazy<DataSource>(GetSqlDataProviderDataSource);

        #endregion

        #region Properties

        public static DataSource SqlDataProviderDataSource
        {
            get { return sqlDataProviderDataSource.Value; }
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Success means returning normally; a failed open throws to the caller, which can pass the
        /// exception to GetSqlException and IsNonRecoverableSqlError. GetFactory throws if no
        /// factory is registered under the SQL provider's name.
        /// </summary>
        public static void TestConnection(string connectionString)
        {
            var provider = DataProvider.SqlDataProvider;
            var dbProviderFactory = DbProviderFactories.GetFactory(provider.Name);
            using (var connection = dbProviderFactory.CreateConnection())
            {
                connection.ConnectionString = connectionString;
                connection.Open();
            }
        }

        public static void UpdateConnectionStrings(string connectionStringEncrypted)
        {
            // One encrypted string is written under all four entry names, each with the SQL
            // provider name.
            var storageConnectionStringsNames = new[]
                                                {
                                                    "LdsConnectionString",
                                                    "IntegrationConnectionString",
                                                    "AuditDb",
                                                    "HangfireConnectionString"
                                                };

            ConnectionStringProvider.UpdateConnectionStrings(
                connectionStringEncrypted,
                DataProvider.SqlDataProvider.Name,
                storageConnectionStringsNames);

            ConnectionStringProvider.GetCurrentConnectionString("LdsConnectionString");
        }

        /// <summary>
        /// Writes settings through ServiceSettingsManager, then replaces all stored service users.
        /// SMTP is written only when notifications are enabled, so disabling them leaves any
        /// earlier SMTP value unchanged by this call. The Flexstore job flag is only ever set to
        /// true here, never cleared.
        /// </summary>
        public static void StoreConfiguration(
            string storageLocation,
            string dashboardUri,
            bool isEnableEmailNotifications,
            Smtp smtp,
            FilterModel filter,
            IEnumerable<ServiceUser> serviceUsers,
            ProxyModel proxyModel,
            bool isFlexStoreFilteringChanged)
        {
            var settingsManager = new ServiceSettingsManager();

            settingsManager.SetStorageLocation(storageLocation);
            settingsManager.SetDashboardUri(dashboardUri);
            settingsManager.SetEmailNotifications(isEnableEmailNotifications);
            settingsManager.SetGlobalFilter(filter);
            settingsManager.SetProxySettings(proxyModel);

            if (isFlexStoreFilteringChanged)
            {
                settingsManager.SetShouldStartDeleteFlexstoreVersionsContentJob(true);
            }

            if (isEnableEmailNotifications)
            {
                settingsManager.SetSmtp(smtp);
            }

            using (var context = new LdServiceStorageDbContext())
            {
                // All existing rows are loaded and removed, then the new set is added. One
                // SaveChanges commits both, so an empty serviceUsers leaves the table empty.
                var serviceAccounts = context.ServiceUsers.ToList();
                context.ServiceUsers.RemoveRange(serviceAccounts);
                context.ServiceUsers.AddRange(serviceUsers);
                context.SaveChanges();
            }
        }
        
        #endregion

        #region Database Operations

        /// <summary>
        /// Validate database and get user name. User name will be returned in following format
        /// NT AUTHORITY\IUSR. None user will be return if database doesn't have login provided
        /// </summary>
        [CanBeNull]
        [Pure]
        public static string GetUserForLogin(LdServiceStorageDbContext context, string login)
        {
            // Maps the server login to the database principal with the same SID in the context's
            // current database. SingleOrDefault yields null when nothing matches and throws if
            // more than one row returns.
            return
                context.Database.SqlQuery<string>(
                    @"SELECT dp.name FROM sys.server_principals sp JOIN sys.database_principals dp ON sp.sid = dp.sid WHERE sp.name = @user", new SqlParameter("@user", login))
                    .SingleOrDefault();
        }

        /// <summary>
        /// Returns true if azure db
        /// </summary>
        /// <param name="connectionString">Connection string to the db server</param>
        public static bool SqlAzureEdition(string connectionString)
        {
            // Throws for null, empty or whitespace input before any connection is made.
            Ensure.String.IsNotEmptyOrWhiteSpace(connectionString, nameof(connectionString));

            // The catalog is cleared so the connection opens to the login's default database.
            // Edition is a server-wide property, so the database named in the string need not
            // exist.
            var connectionStringBuilder = new SqlConnectionStringBuilder(connectionString) { InitialCatalog = string.Empty };
            using (var connection = new SqlConnection(connectionStringBuilder.ToString()))
            {
                connection.Open();

                using (var command = new SqlCommand("SELECT serverproperty('Edition')", connection))
                {
                    using (var reader = command.ExecuteReader())
                    {
                        reader.Read();
                        string edition = reader[0].ToString();
                        // Case-insensitive exact match, e.g. "sql azure" gives true, "Standard
                        // Edition" gives false.
                        return "SQL Azure".Equals(edition, StringComparison.OrdinalIgnoreCase);
                    }
                }
            }
        }

        /// <summary>
        /// Check if db user have enough permissions on database
        /// </summary>
        /// <param name="context">Db context</param>
        /// <param name="dbUser">User name</param>
        /// <returns>True - user has read/write permission, false - has not all required permission</returns>
        public static bool HasPermissions(DbContext context, string dbUser)
        {
            string[] dbUserRights = { "db_datareader", "db_datawriter" };

            // sp_helpuser returns one row per role the user belongs to; only RoleName is kept.
            var permissions =
                context.Database.SqlQuery<SqlHelpUserEntity>("EXEC sp_helpuser @user", new SqlParameter("@user", dbUser))
                       .Select(e => e.RoleName)
                       .ToList();

            // True if db_owner is present, or if Except leaves nothing, meaning both reader and
            // writer roles are held. Example: roles {public, db_datareader} leave db_datawriter,
            // so the result is false. Role names are compared ignoring case.
            return permissions.Contains("db_owner", StringComparer.OrdinalIgnoreCase)
                   || !dbUserRights.Except(permissions, StringComparer.OrdinalIgnoreCase).Any();
        }

        /// <summary>
        /// Grant read/write privileges to LDService database for user
        /// </summary>
        public static void GrantAccess(DbContext context, string login, string dbUser)
        {
            // The context's current database becomes the new login's default database.
            var dbName = context.Database.Connection.Database;
            // DDL cannot take names as parameters, so the statement is built as dynamic SQL with
            // QUOTENAME. A Windows login is created only when no server principal of that name
            // exists.
            context.Database.ExecuteSqlCommand(
                "IF NOT EXISTS (SELECT * FROM sys.server_principals WHERE [name] = @user) BEGIN DECLARE @sql nvarchar(max) = N'CREATE LOGIN ' + QUOTENAME(@user) + N' FROM WINDOWS WITH DEFAULT_DATABASE = ' + QUOTENAME(@databaseName); EXEC(@sql) END",
                new SqlParameter("@user", login),
                new SqlParameter("@databaseName", dbName));

            // Creates a database user only if none in this database shares the login's SID. CREATE
            // USER without FOR LOGIN maps to the login of the same name, so this step must follow
            // the login step.
            context.Database.ExecuteSqlCommand(
                "IF NOT EXISTS (SELECT * FROM sys.server_principals sp JOIN sys.database_principals dp ON sp.sid = dp.sid WHERE sp.name = @user) BEGIN DECLARE @sql nvarchar(max) = N'CREATE USER ' + QUOTENAME(@user); EXEC(@sql) END",
                new SqlParameter("@user", login));
            
            // The user created above is named after login, so dbUser must name that user or
            // another existing one, or sp_addrolemember fails.
            context.Database.ExecuteSqlCommand(
                "EXEC sp_addrolemember N'db_datawriter', @user;EXEC sp_addrolemember N'db_datareader', @user;",
                new SqlParameter("@user", dbUser));
        }
        #endregion

        #region Helper Methods

        [ItemCanBeNull]
        [Pure]
        public static SqlException GetSqlException(Exception ex)
        {
            // Walks the InnerException chain from the outer exception and returns the first
            // SqlException; null when none is found, including when ex is null.
            for (var e = ex; e != null; e = e.InnerException)
            {
                if (e is SqlException sqlException)
                {
                    return sqlException;
                }
            }

            return null;
        }

        public static bool IsNonRecoverableSqlError([CanBeNull] SqlException sqlException)
        {
            // Null gives false, so a failure with no SqlException in its chain is not classed as
            // non-recoverable.
            return sqlException != null && nonRecoverableSqlError.Contains(sqlException.Number);
        }

        public static string GetDatabaseCollation([NotNullOrWhiteSpace] string connectionString)
        {
            Ensure.String.IsNotEmptyOrWhiteSpace(connectionString, nameof(connectionString));

            // The builder is used only to extract InitialCatalog; the connection uses the original
            // string.
            var connectionStringBuilder = new SqlConnectionStringBuilder { ConnectionString = connectionString };

            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand("SELECT collation_name FROM sys.databases WHERE name=@dbName", connection))
            {
                connection.Open();
                command.Parameters.Add(new SqlParameter("@dbName", connectionStringBuilder.InitialCatalog));

                // ExecuteScalar returns null when no database has that name, and the cast passes
                // null through.
                return (string) command.ExecuteScalar();
            }
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Factory for the Lazy field: a single SQL Server DataSource whose provider collection is
        /// filled with only the SQL data provider.
        /// </summary>
        private static DataSource GetSqlDataProviderDataSource()
        {
            return new DataSource(
                "MicrosoftSqlServer",
                Resources.MicrosoftSqlServerDatasourceDisplayName) { Providers = { DataProvider.SqlDataProvider } };
        }

        #endregion

        /// <summary>
        /// Row shape for sp_helpuser results; SqlQuery fills properties by column name, and only
        /// RoleName is read.
        /// </summary>
        private class SqlHelpUserEntity
        {
            #region Properties

            public string UserName { get; set; }

            public string RoleName { get; set; }

            public string LoginName { get; set; }

            #endregion
        }
    }
}
