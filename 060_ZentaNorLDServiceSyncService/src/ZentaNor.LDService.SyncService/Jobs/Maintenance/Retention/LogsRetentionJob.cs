/*
 * Hangfire job that prunes rows of the Logs table per cabinet according to retention policies. Its
 * overrides give BaseRetentionJob the default policy from service settings, a cabinet's own
 * policy, per-cabinet row counts with the oldest Logged time, and a single-cabinet delete step,
 * plus the final total report. The delete is in two steps: it first asks RetentionJobHelper for
 * the newest log time outside the policy, then batch-deletes every log of that cabinet at or
 * before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hangfire;
using Z.EntityFramework.Plus;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Properties;

namespace ZentaNor.LDService.SyncService.Jobs.Maintenance.Retention
{
    /// <summary>
    /// Shares its resource name with SyncSessionsRetentionJob.
    /// </summary>
    [DisableConcurrentResourceExecutionAttribute("SyncSessionsRetentionJob", 0, OnDistributedLockTimeout = DistributedLockTimeoutAction.Delete)]
    [DeleteOnFailAttribute]
    internal sealed class LogsRetentionJob : BaseRetentionJob
    {
        public LogsRetentionJob(
            [NotNull] IStorageContextFactory contextFactory, 
            [NotNull] IBackgroundJobClient backgroundJobClient,
            [NotNull] IServiceSettingsManager serviceSettingsManager,
            [NotNull] ILoggerProvider loggerProvider)
            : base(contextFactory, backgroundJobClient, serviceSettingsManager, loggerProvider)
        {
        }

        [Queue("forcesync")]
        [DisplayNameResource("CleanupDatabaseLogsJob")]
        public void Execute(IJobCancellationToken cancellationToken)
        {
            // When log retention is switched off in service settings, the run does nothing.
            if (ServiceSettingsManager.GetLogsRetentionEnabled())
            {
                base.Execute(cancellationToken);
            }
        }

        protected override int ExecuteRetentionPolicy(string cabinetId, RetentionPolicy policy)
        {
            DateTime? dateToDelete;

            int result;
            using (var storageContext = StorageContextFactory.GetStorageContext())
            {
                // The configured timeout applies to every command on this context, including the
                // batched delete below.
                storageContext.Database.CommandTimeout = EnvironmentHelper.DeleteLogsCommandTimeout;
                // Null means no log falls outside the policy, so no delete runs and 0 is returned
                // without the debug entry.
                dateToDelete = RetentionJobHelper.GetLastLogDateToDelete(storageContext, cabinetId, policy);
                if (dateToDelete == null)
                {
                    return 0;
                }

                // Deletes directly in the database, in batches of the configured size, every log
                // of this cabinet at or before the cutoff; the result is the number of rows
                // removed.
                result = storageContext.Logs
                    .Where(l => l.CabinetId == cabinetId && l.Logged <= dateToDelete)
                    .Delete(x => x.BatchSize = EnvironmentHelper.DeleteLogsBatchSize);
            }

            Logger.Log(cabinetId, null, NLog.LogLevel.Debug, string.Format(Resource.LogsRetentionPolicy, result));
            return result;
        }

        [CanBeNull]
        protected override RetentionPolicy GetCabinetRetentionPolicy([NotNull] Cabinet cabinet)
        {
            EnsureThat.EnsureArg.IsNotNull(cabinet);

            return cabinet.Settings.LogsRetentionPolicy;
        }

        /// <summary>
        /// A single grouped query gives, for each cabinet id, its log count and oldest Logged
        /// value. That value is carried in MinUpdatedUtc.
        /// </summary>
        protected override List<Entry> GetDatabaseGroups([NotNull] LdServiceStorageDbContext dbContext)
        {
            return dbContext.Logs
                .AsNoTracking()
                .GroupBy(s => s.CabinetId)
                .Select(group => 
                    new Entry
                    {
                        CabinetId = group.Key,
                        Count = group.Count(),
                        MinUpdatedUtc = group.Min(s => s.Logged)
                    })
                .ToList();
        }

        [NotNull]
        protected override RetentionPolicy GetDefaultRetentionPolicy()
        {
            return ServiceSettingsManager.GetLogsRetentionPolicy();
        }

        /// <summary>
        /// The total is logged at Info only when at least one row was removed.
        /// </summary>
        protected override void LogDeletedRecordsCount(int deletedCountTotal)
        {
            if (deletedCountTotal > 0)
            {
                Logger.Info(Resource.DeletedCountLogRecords, deletedCountTotal);
            }
        }
    }
}
