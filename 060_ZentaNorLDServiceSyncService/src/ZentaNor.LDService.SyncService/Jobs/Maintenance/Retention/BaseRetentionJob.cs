using System;
using System.Collections.Generic;
using System.Linq;
using Hangfire;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;

namespace ZentaNor.LDService.SyncService.Jobs.Maintenance.Retention
{
    /// <summary>
    /// Deletes old records, cabinet by cabinet, as the cabinet's retention policy (else the service's) says: records older
    /// than its period, and those past its amount.
    /// </summary>
    public abstract class BaseRetentionJob : BaseServiceJob
    {
        protected BaseRetentionJob(
            [NotNull] IStorageContextFactory contextFactory,
            [NotNull] IBackgroundJobClient backgroundJobClient,
            [NotNull] IServiceSettingsManager serviceSettingsManager,
            [NotNull] ILoggerProvider loggerProvider)
            : base(contextFactory, backgroundJobClient, loggerProvider)
        {
            ServiceSettingsManager = EnsureThat.EnsureArg.IsNotNull(serviceSettingsManager);
        }

        protected IServiceSettingsManager ServiceSettingsManager { get; }

        /// <summary>
        /// The records of a cabinet (null: of the service) are cleaned when there are more than the policy keeps, or
        /// when the oldest is older than its period.
        /// </summary>
        public static bool IsRetentionRequired(Entry entry, RetentionPolicy policy, DateTime utcNow)
        {
            return (policy.Amount > 1 && entry.Count > policy.Amount) ||
                   (policy.Period > 0 && entry.MinUpdatedUtc < utcNow.AddDays(-policy.Period));
        }

        protected void Execute(IJobCancellationToken cancellationToken)
        {
            List<Entry> entries;
            Dictionary<string, RetentionPolicy> cabinetPolicies;
            using (var dbContext = StorageContextFactory.GetStorageContext())
            {
                entries = GetDatabaseGroups(dbContext);
                cabinetPolicies = dbContext.Cabinets.ToList().ToDictionary(cabinet => cabinet.Id, GetCabinetRetentionPolicy);
            }

            var defaultPolicy = GetDefaultRetentionPolicy();
            var deletedCountTotal = 0;
            foreach (var entry in entries)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var policy = entry.CabinetId != null && cabinetPolicies.TryGetValue(entry.CabinetId, out var cabinetPolicy) && cabinetPolicy != null
                    ? cabinetPolicy
                    : defaultPolicy;
                if (IsRetentionRequired(entry, policy, DateTime.UtcNow))
                {
                    deletedCountTotal += ExecuteRetentionPolicy(entry.CabinetId, policy);
                }
            }

            LogDeletedRecordsCount(deletedCountTotal);
        }

        [NotNull]
        protected abstract RetentionPolicy GetDefaultRetentionPolicy();

        [CanBeNull]
        protected abstract RetentionPolicy GetCabinetRetentionPolicy([NotNull] Cabinet cabinet);

        protected abstract List<Entry> GetDatabaseGroups([NotNull] LdServiceStorageDbContext dbContext);

        protected abstract int ExecuteRetentionPolicy(string cabinetId, RetentionPolicy policy);

        protected abstract void LogDeletedRecordsCount(int deletedCountTotal);

        /// <summary>The records of one cabinet: how many, and when the oldest was written.</summary>
        public class Entry
        {
            public string CabinetId { get; set; }

            public int Count { get; set; }

            public DateTime MinUpdatedUtc { get; set; }
        }
    }
}
