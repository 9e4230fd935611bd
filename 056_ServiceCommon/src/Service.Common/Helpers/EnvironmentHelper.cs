/*
 * Central process settings read from appSettings when the class is first used; each static field
 * is computed once at that point. A missing or unparseable value falls back to a built-in default,
 * or to null for the optional ones. Any value that parses, including zero or a negative number, is
 * taken as is. The class also exposes a lazily computed application version and OS description,
 * plus helpers that size the SQL connection pool from the worker count.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.Management;
using System.Reflection;

namespace ZentaNor.LDService.Common.Helpers
{
    public static class EnvironmentHelper
    {
        private const string VERSION_PROPERTY_NAME = "Version";
        private const string UNKNOWN_PROPERTY_VALUE = "unknown";
        private const int DefaultMaxAllowedWorkersCount = 64;
        /// <summary>
        /// Configured value or 64, capped at four per processor: with 8 processors and no setting,
        /// min(64, 32) gives 32.
        /// </summary>
        public static readonly int MaxAllowedWorkersCount = Math.Min(GetMaxAllowedWorkersCount(), Environment.ProcessorCount * 4);
        /// <summary>
        /// Computed on first read of AppVersion from the entry assembly's version.
        /// </summary>
        private static readonly Lazy<string> AppVersionInstance = new Lazy<string>(() => string.Format("{0}", Assembly.GetEntryAssembly().GetName().Version));
        private static readonly Lazy<string> OSInfoInstance = new Lazy<string>(GetOsInfo);
        /// <summary>
        /// Defaults to true when the setting is missing or not a boolean; the settings below
        /// default as their own expressions show.
        /// </summary>
        public static readonly bool EnableCheckCabinetAdminRights = bool.TryParse(ConfigurationManager.AppSettings["EnableCheckCabinetAdminRights"], out bool value) ? value : true;
        public static readonly bool UseHangfireDashboard = bool.TryParse(ConfigurationManager.AppSettings["UseHangfireDashboard"], out bool valueNewDashboard) ? valueNewDashboard : false;
        /// <summary>
        /// Null when unset, leaving the choice to the caller.
        /// </summary>
        public static readonly int? SynchronizeCabinetSyncItemsMaxDegreeOfParallelism = int.TryParse(ConfigurationManager.AppSettings["SynchronizeCabinetSyncItemsMaxDegreeOfParallelism"], out var synchronizeCabinetSyncItemsMaxDegreeOfParallelismValue) ? synchronizeCabinetSyncItemsMaxDegreeOfParallelismValue : (int?)null;
        public static readonly bool SynchronizeCabinetUsePriorityQueue = bool.TryParse(ConfigurationManager.AppSettings["SynchronizeCabinetUsePriorityQueue"], out var synchronizeSynchronizeCabinetUsePriorityQueueValue) ? synchronizeSynchronizeCabinetUsePriorityQueueValue : false;
        /// <summary>
        /// The setting is in minutes: "5" gives five minutes, and unset gives null.
        /// </summary>
        public static readonly TimeSpan? HangfireSqlServerStorageCommandBatchMaxTimeout = int.TryParse(ConfigurationManager.AppSettings["HangfireSqlServerStorageCommandBatchMaxTimeout"], out var hangfireSqlServerStorageCommandBatchMaxTimeoutValue) ? TimeSpan.FromMinutes(hangfireSqlServerStorageCommandBatchMaxTimeoutValue) : (TimeSpan?)null;
        public static readonly bool EnableRestApiTracing = bool.TryParse(ConfigurationManager.AppSettings["EnableRestApiTracing"], out var restApiTracingValue) ? restApiTracingValue : false;
        public static readonly bool EnableContentServer = bool.TryParse(ConfigurationManager.AppSettings["EnableContentServer"], out var enableContentServerValue) ? enableContentServerValue : true;
        /// <summary>
        /// Raw strings, null when the setting is absent.
        /// </summary>
        public static string LogLevels = ConfigurationManager.AppSettings["LogLevels"];
        public static string LogSources = ConfigurationManager.AppSettings["LogSources"];
        private const int DefaultDeleteLogsBatchSize = 4000;
        public static readonly int DeleteLogsBatchSize = int.TryParse(ConfigurationManager.AppSettings["DeleteLogsBatchSize"], out int deleteLogsBatchSizeValue) ? deleteLogsBatchSizeValue : DefaultDeleteLogsBatchSize;
        /// <summary>
        /// 3600, the same default as DefaultDeleteCabinetCommandTimeout.
        /// </summary>
        private const int DefaultDeleteLogsCommandTimeout = 60 * 60;
        public static readonly int DeleteLogsCommandTimeout = int.TryParse(ConfigurationManager.AppSettings["DeleteLogsCommandTimeout"], out int deleteLogsCommandTimeoutValue) ? deleteLogsCommandTimeoutValue : DefaultDeleteLogsCommandTimeout;
        public static readonly bool CheckAndDeleteDuplicates = bool.TryParse(ConfigurationManager.AppSettings["CheckAndDeleteDuplicates"], out var checkAndDeleteDuplicatesValue) ? checkAndDeleteDuplicatesValue : true;
        public static readonly bool UseSqlAzureExecutionStrategy = bool.TryParse(ConfigurationManager.AppSettings["UseSqlAzureExecutionStrategy"], out var useSqlAzureExecutionStrategyValue) ? useSqlAzureExecutionStrategyValue : false;
        private const int DefaultDatabaseCommandTimeout = 300;
        public static readonly int DatabaseCommandTimeout = int.TryParse(ConfigurationManager.AppSettings["DatabaseCommandTimeout"], out var databaseCommandTimeoutValue) ? databaseCommandTimeoutValue : DefaultDatabaseCommandTimeout;
        private const int DefaultDeleteCabinetCommandTimeout = 60 * 60;
        public static readonly int DeleteCabinetCommandTimeout = int.TryParse(ConfigurationManager.AppSettings["DeleteCabinetCommandTimeout"], out var deleteCabinetCommandTimeoutValue) ? deleteCabinetCommandTimeoutValue : DefaultDeleteCabinetCommandTimeout;
        private const int DefaultDeleteCabinetBatchSize = 4000;
        /// <summary>
        /// Falls back to DefaultDeleteCabinetBatchSize, which is 4000.
        /// </summary>
        public static readonly int DeleteCabinetWithoutContentBatch = int.TryParse(ConfigurationManager.AppSettings["DeleteCabinetWithoutContentBatch"], out var deleteCabinetWithoutContentBatchValue) ? deleteCabinetWithoutContentBatchValue : DefaultDeleteCabinetBatchSize;
        private const int DefaultToBeDeletedDocumentsCountInOneRun = 100000;
        public static readonly int DeleteDocumentsCountInOneRun = int.TryParse(ConfigurationManager.AppSettings["DeleteDocumentsCountInOneRun"], out var deleteDocumentsCountInOneRunValue) ? deleteDocumentsCountInOneRunValue : DefaultToBeDeletedDocumentsCountInOneRun;
        public static readonly bool EnableAuditLogs = bool.TryParse(ConfigurationManager.AppSettings["EnableAuditLogs"], out var enableAuditLogsValue) ? enableAuditLogsValue : false;
        public static readonly bool UseApiPrefix = bool.TryParse(ConfigurationManager.AppSettings["UseApiPrefix"], out var useApiPrefixValue) ? useApiPrefixValue : false;
        private const int DefaultDocumentListBatch = 100;
        public static readonly int DocumentListBatch = int.TryParse(ConfigurationManager.AppSettings["DocumentListBatch"], out var documentListBatchValue) ? documentListBatchValue : DefaultDocumentListBatch;
        public static readonly bool UseEmbeddedLoginWindow = bool.TryParse(ConfigurationManager.AppSettings["UseEmbeddedLoginWindow"], out var useEmbeddedLoginWindowValue) ? useEmbeddedLoginWindowValue : true;
        /// <summary>
        /// A blank or missing value uses Latin1_General_100_CI_AS.
        /// </summary>
        public static readonly string DatabaseCollation = string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["DatabaseCollation"]) ? "Latin1_General_100_CI_AS" : ConfigurationManager.AppSettings["DatabaseCollation"];
        public static readonly int MigrationsCommandTimeout = int.TryParse(ConfigurationManager.AppSettings["MigrationsCommandTimeout"], out var commandTimeoutValue) ? commandTimeoutValue : 7200;
        public static int SqlBigIntMigrationBatchSize = int.TryParse(ConfigurationManager.AppSettings["SqlBigIntMigrationBatchSize"], out var sqlBigIntMigrationBatchSizeValue) ? sqlBigIntMigrationBatchSizeValue : 50000;

        private static string GetPropertyValueString(ManagementObject managementObject, string propertyName)
        {
            // A missing WMI object yields "unknown" instead of an exception.
            return managementObject?.GetPropertyValue(propertyName).ToString() ?? UNKNOWN_PROPERTY_VALUE;
        }

        private static string GetOsInfo()
        {
            // Only the first Win32_OperatingSystem row is read.
            var win32OsObject = new ManagementObjectSearcher("SELECT Version FROM Win32_OperatingSystem").Get().Cast<ManagementObject>().FirstOrDefault();
            var platform = Environment.OSVersion.Platform.ToString();
            var version = GetPropertyValueString(win32OsObject, VERSION_PROPERTY_NAME);
            var bitness = Environment.Is64BitOperatingSystem ? "x64" : "x32";
            // Produces text such as "Win32NT/<version> (x64)".
            return $"{platform}/{version} ({bitness})";
        }

        public static string AppVersion => AppVersionInstance.Value;

        public static string OsInfo => OSInfoInstance.Value;

        public static int GetRecommendedDatabaseConnectionMaxPoolSize(int currentWorkers)
        {
            // Three connections per worker plus two: 10 workers gives 32.
            return currentWorkers * 3 + 2;
        }

        public static int GetCurrentDatabaseMaxPoolSize()
        {
            // Reads the decrypted LdsConnectionString; without a Max Pool Size entry the builder
            // reports its default of 100.
            var builder = new SqlConnectionStringBuilder(ConnectionStringProvider.GetDecryptedConnectionString("LdsConnectionString"));
            return builder.MaxPoolSize;
        }

        private static int GetMaxAllowedWorkersCount()
        {
            // A missing or unparseable setting gives DefaultMaxAllowedWorkersCount, which is 64.
            return int.TryParse(ConfigurationManager.AppSettings["MaxAllowedWorkersCount"], out int customValue)
                ? customValue
                : DefaultMaxAllowedWorkersCount;
        }
    }
}
