/*
 * Rebuilds the Hangfire sets that map each cabinet to its failed job ids. A settings flag gates
 * the run. Failed jobs are read in pages through the monitoring API, and each page's ids are added
 * to per-cabinet sets in one write transaction. The flag is cleared only after every page
 * succeeds.
 */
using System;
using System.Linq;
using EnsureThat;
using Hangfire;
using Hangfire.Storage;
using Hangfire.Storage.Monitoring;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using NLog;

namespace ZentaNor.LDService.SyncService.Infrastructure
{
    public class FailedJobsMigrator : IFailedJobsMigrator
    {
        private readonly IServiceSettingsManager serviceSettingsManager;
        private readonly ILogger logger;

        /// <summary>
        /// Both dependencies are required, and only the provider's SyncService logger is kept.
        /// </summary>
        public FailedJobsMigrator([NotNull] IServiceSettingsManager serviceSettingsManager, [NotNull] ILoggerProvider loggerProvider)
        {
            Ensure.Any.IsNotNull(serviceSettingsManager, nameof(serviceSettingsManager));
            Ensure.Any.IsNotNull(loggerProvider, nameof(loggerProvider));

            this.serviceSettingsManager = serviceSettingsManager;
            logger = loggerProvider.SyncService;
        }

        public void PopulateFailedJobsTracker()
        {
            try
            {
                bool? shouldRepopulateFailedJobsTracker = serviceSettingsManager.GetShouldRepopulateFailedJobsTrackerOnStart();
                // Only an explicit false skips the rebuild, so a null setting still runs it.
                if (shouldRepopulateFailedJobsTracker == false)
                {
                    return;
                }

                logger.Info("Reinitializing failed jobs tracker.");

                int pageIndex = 0;
                int pageSize = 500;
                IMonitoringApi monitoringApi = JobStorage.Current.GetMonitoringApi();
                JobList<FailedJobDto> failedJobs;

                do
                {
                    failedJobs = monitoringApi.FailedJobs(pageIndex, pageSize);

                    using (IStorageConnection connection = JobStorage.Current.GetConnection())
                    using (IWriteOnlyTransaction transaction = connection.CreateWriteTransaction())
                    {
                        // Entries whose Job is null are skipped because the type and cabinet id
                        // are both read from it.
                        foreach (var jobDto in failedJobs.Where(dto => dto.Value.Job != null))
                        {
                            var job = jobDto.Value.Job;
                            if (CabinetFailedSyncJobsTrackerAttribute.NotTrackingJobTypes.Contains(job.Type))
                            {
                                continue;
                            }

                            string cabinetId = JobParameterHelper.ObtainCabinetIdFromJob(job);

                            // Jobs with no cabinet id are left out of every set.
                            if (!string.IsNullOrEmpty(cabinetId))
                            {
                                transaction.AddToSet(JobParameterHelper.GetFailedJobCabinetSetKey(cabinetId), jobDto.Key);
                            }
                        }
                        // Each page commits on its own, so pages written before an exception stay
                        // stored.
                        transaction.Commit();
                    }

                    // The offset grows by the number of items returned. With 1200 failed jobs,
                    // reads start at 0, 500 and 1000, and the third read returns 200, which ends
                    // the loop.
                    pageIndex = pageIndex + failedJobs.Count;
                } while (failedJobs.Count >= pageSize);

                // This runs only when all pages succeed; an exception skips it and leaves the flag
                // set for the next start.
                serviceSettingsManager.SetShouldRepopulateFailedJobsTrackerOnStart(false);
                logger.Info("Finished initialization of failed jobs tracker.");
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown to the caller.
                logger.Error(ex, "Error occurred while reinitializing failed jobs tracker.");
            }
        }
    }
}
