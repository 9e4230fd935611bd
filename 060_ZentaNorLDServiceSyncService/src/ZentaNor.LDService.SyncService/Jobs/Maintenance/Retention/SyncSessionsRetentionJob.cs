/*
 * Hangfire job that trims cabinet synchronization status rows in CabinetSyncStatus according to
 * retention policies. Its overrides give the base job the default policy from service settings, a
 * cabinet's own policy, per-cabinet counts with the oldest UpdatedUtc, and a per-cabinet delete
 * through RetentionJobHelper.ExecuteSqlCommand. Unlike the logs job, it has no settings switch and
 * deletes with one SQL statement instead of a cutoff-date batch delete.
 */
using System.Collections.Generic;
using System.Linq;
using Hangfire;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Properties;
using NLog;

namespace ZentaNor.LDService.SyncService.Jobs.Maintenance.Retention
{
    [DisableConcurrentResourceExecutionAttribute("SyncSessionsRetentionJob", 0, OnDistributedLockTimeout = DistributedLockTimeoutAction.Delete)]
    [DeleteOnFailAttribute]
    internal sealed class SyncSessionsRetentionJob : BaseRetentionJob
    {
        public SyncSessionsRetentionJob(
            [NotNull] IStorageContextFactory contextFactory, 
            [NotNull] IBackgroundJobClient backgroundJobClient,
            [NotNull] IServiceSettingsManager serviceSettingsManager,
            [NotNull] ILoggerProvider loggerProvider)
            : base(contextFactory, backgroundJobClient, serviceSettingsManager, loggerProvider)
        {
        }

        [Queue("forcesync")]
        [DisplayNameResource("CleanupCabinetsSynchronizationSessionsJobDisplayName")]
        public void Execute(IJobCancellationToken cancellationToken)
        {
            // No enabled check here: every invocation runs the base retention pass.
            base.Execute(cancellationToken);
        }

        [NotNull]
        protected override RetentionPolicy GetDefaultRetentionPolicy()
        {
            return ServiceSettingsManager.GetSyncSessionsRetentionPolicy();
        }

        [CanBeNull]
        protected override RetentionPolicy GetCabinetRetentionPolicy([NotNull] Cabinet cabinet)
        {
            EnsureThat.EnsureArg.IsNotNull(cabinet);

            // Returns the cabinet's own policy, which may be null.
            return cabinet.Settings.SyncSessionsRetentionPolicy;
        }

        protected override List<Entry> GetDatabaseGroups(LdServiceStorageDbContext dbContext)
        {
            // One query groups all status rows by cabinet, giving the count and oldest UpdatedUtc
            // for each. Rows with a null CabinetId form a single group.
            return dbContext.CabinetSyncStatuses
                .AsNoTracking()
                .GroupBy(s => s.CabinetId)
                .Select(group =>
                    new Entry
                    {
                        CabinetId = group.Key,
                        Count = group.Count(),
                        MinUpdatedUtc = group.Min(s => s.UpdatedUtc)
                    })
                .ToList();
        }

        protected override int ExecuteRetentionPolicy(string cabinetId, RetentionPolicy policy)
        {
            int result;
            using (var storageContext = StorageContextFactory.GetStorageContext())
            {
                // Row 1, the highest Id for the cabinet, is never deleted: the age rule excludes
                // it and the count rule needs Amount above 1. The result is the affected row
                // count.
                result = RetentionJobHelper.ExecuteSqlCommand(storageContext, cabinetId, policy,
                    "CabinetSyncStatus", "UpdatedUtc", "CabinetId");
            }

            Logger.Log(cabinetId, null, LogLevel.Debug, string.Format(Resource.CabinetRetentionPolicy, result));
            return result;
        }

        /// <summary>
        /// An Info entry is written only when the whole run removed at least one row.
        /// </summary>
        protected override void LogDeletedRecordsCount(int deletedCountTotal)
        {
            if (deletedCountTotal > 0)
            {
                Logger.Info(Resource.DeletedCountSynchronizationSessions, deletedCountTotal);
            }
        }
    }
}
