/*
 * Sends a daily service statistics email once the cached statistics are fresh. Execute first
 * checks that every statistics cache row was updated within the last hour. If they were, it builds
 * an email model and sends it. If any row is stale or missing, it enqueues StatisticsJob and
 * schedules itself as that job's continuation. The retry then finds fresh cache rows and sends the
 * email.
 */
namespace ZentaNor.LDService.SyncService.Jobs.Maintenance
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using EnsureThat;
    using Hangfire;
    using Hangfire.Common;
    using ZentaNor.LDService.Common.Annotations;
    using ZentaNor.LDService.Common.Logger;
    using ZentaNor.LDService.Dashboard.Models;
    using ZentaNor.LDService.Dashboard.Services;
    using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
    using ZentaNor.LDService.SyncService.JobFilters;
    using ZentaNor.LDService.SyncService.Properties;
    using NLog;

    [DeleteOnFail]
    [DisableConcurrentResourceExecution("SendDailyStatisticsJob", 0, OnDistributedLockTimeout = DistributedLockTimeoutAction.Delete)]
    internal class SendDailyStatisticsJob : BaseServiceJob
    {
        /// <summary>
        /// Every one of these cache keys must have a row updated in the last hour before the email
        /// is sent.
        /// </summary>
        private static readonly string[] serviceStatisticsCacheKeys =
            {
                "DocumentsCount",
                "FileStorageSize",
                "SyncErrorsForLast24H",
                "DocumentsSyncedForLast24H"
            };

        private readonly ILogService logService;
        private readonly ISendEmailService emailService;
        private readonly IServiceMonitor serviceMonitor;
        private readonly IStorageService storageService;

        public SendDailyStatisticsJob(
            [NotNull] IStorageContextFactory contextFactory,
            [NotNull] IBackgroundJobClient backgroundJobClient,
            [NotNull] IServiceMonitor serviceMonitor,
            [NotNull] IStorageService storageService,
            [NotNull] ISendEmailService emailService,
            [NotNull] ILogService logService,
            [NotNull] ILoggerProvider loggerProvider)
            : base(contextFactory, backgroundJobClient, loggerProvider)
        {
            EnsureArg.IsNotNull(serviceMonitor);
            EnsureArg.IsNotNull(storageService);
            EnsureArg.IsNotNull(emailService);
            EnsureArg.IsNotNull(logService);

            this.serviceMonitor = serviceMonitor;
            this.storageService = storageService;
            this.emailService = emailService;
            this.logService = logService;
        }

        [Queue("forcesync")]
        [DisplayNameResource(nameof(Resource.SendDailyStatisticsJobDisplayName))]
        public void Execute(IJobCancellationToken cancellationToken)
        {
            Logger.Debug(Resource.JobStartedLogMessage, Resource.SendDailyStatisticsJobDisplayName);

            // With a stale cache the email is not sent on this run. It is postponed until
            // StatisticsJob finishes.
            if (CheckStatisticsCache())
            {
                cancellationToken.ThrowIfCancellationRequested();
                var serviceStatisticsEmailModel = this.GetStatisticsEmailModel();
                emailService.SendStatisticsEmail(serviceStatisticsEmailModel, cancellationToken.ShutdownToken);
            }
            else
            {
                cancellationToken.ThrowIfCancellationRequested();
                // The continuation runs only after the parent StatisticsJob completes, so the
                // second Execute sees a refreshed cache.
                var parentJobId = this.EnqueueJob<StatisticsJob>(j => j.Execute(JobCancellationToken.Null));

                this.ContinueWith<SendDailyStatisticsJob>(parentJobId, string.Format(Resource.SendDailyStatisticsJobDisplayName), j => j.Execute(JobCancellationToken.Null));
                Logger.Trace(Resource.JobSkipedLogMessage, Resource.SendDailyStatisticsJobDisplayName);
            }

            Logger.Debug(Resource.JobFinishedLogMessage, Resource.SendDailyStatisticsJobDisplayName);
        }

        private bool CheckStatisticsCache()
        {
            // Despite its name, the variable holds the cutoff one hour before now, not the current
            // time.
            var utcNow = DateTime.UtcNow.AddHours(-1);
            using (var context = this.StorageContextFactory.GetStorageContext())
            {
                // Counts the matching rows that are newer than the cutoff and compares the count
                // with the key count. Example: if FileStorageSize was last updated 90 minutes ago,
                // the count is 3, not 4, and the check fails.
                return context.ServiceCache.Count(l => (l.UpdatedUtc > utcNow) && serviceStatisticsCacheKeys.Contains(l.Key))
                       == serviceStatisticsCacheKeys.Length;
            }
        }

        private ServiceStatisticsEmailModel GetStatisticsEmailModel()
        {
            var emailCabinetModels = new List<CabinetStatisticsEmailModel>();

            var cabinets = this.storageService.GetCabinets();
            var serviceStatistic = this.serviceMonitor.GetServiceStatistic();
            var documentsCountByCabinet = serviceStatistic.DocumentsCountByCabinet;

            // Cabinets being deleted are left out of the per-cabinet list. Their document counts
            // can still appear in DocumentsCountByCabinet and in the total.
            foreach (var cabinet in cabinets.Where(c => !c.IsDeleting))
            {
                emailCabinetModels.Add(
                    new CabinetStatisticsEmailModel
                    {
                        Id = cabinet.Id,
                        Name = cabinet.Name,
                        SyncJobStartedUtc = cabinet.CabinetSyncStatus?.SyncJobStartedUtc,
                        SyncJobFinishedUtc = cabinet.CabinetSyncStatus?.SyncJobFinishedUtc,
                        SyncErrorsCount = this.logService.GetCabinetSyncErrorCountForLast24H(cabinet.Id),
                        CabinetSyncStatusDisplayInfo = cabinet.GetCabinetSyncStatusDisplayInfoForEmail(serviceStatistic.IsPaused),
                        DocumentsCount = documentsCountByCabinet.ContainsKey(cabinet.Id) ? documentsCountByCabinet[cabinet.Id] : 0,
                        RunningJobsCount = cabinet.RunningJobsCount,
                        IsSynchronizationPaused = cabinet.IsSynchronizationPaused
                    });
            }

            var logs = this.logService.GetLogsForStatisticsEmail();
            return new ServiceStatisticsEmailModel
            {
                ErrorLogs = logs,
                Cabinets = emailCabinetModels,
                ServerTime = GetServerTime(),
                DocumentsCountByCabinet = documentsCountByCabinet,
                DocumentsCount = documentsCountByCabinet.Sum(pair => pair.Value),
                StorageFileSize = serviceStatistic.StorageFileSize,
                DocumentsSyncedForLast24H = serviceStatistic.DocumentsSyncedForLast24H,
                SyncErrorCountForLast24H = this.logService.GetSyncErrorCountForLast24H(),
                IsServicePaused = serviceStatistic.IsPaused
            };
        }

        private static string GetServerTime()
        {
            var now = DateTime.Now;
            var dateAndTime = new DateAndTime(DateTime.Now);
            var timeZoneOffset = TimeZone.CurrentTimeZone.GetUtcOffset(now);
            // A TimeSpan custom format never prints a sign, so the sign is added by hand. An
            // offset of +2h gives "+02:00", -5h gives "-05:00", and a zero-hour offset gives an
            // empty string.
            var timeZoneOffsetString = (timeZoneOffset.Hours == 0 ? string.Empty : (timeZoneOffset.Hours > 0 ? $"+{timeZoneOffset:hh\\:mm}" : $"-{timeZoneOffset:hh\\:mm}"));
            // Produces text such as "date, time (UTC+02:00)", or "(UTC)" when the offset has zero
            // hours.
            return $"{dateAndTime.Date}, {dateAndTime.Time} (UTC{timeZoneOffsetString})";
        }
    }
}
