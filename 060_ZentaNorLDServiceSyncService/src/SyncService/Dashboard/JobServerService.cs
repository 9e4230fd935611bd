/*
 * Runs a Hangfire background job server and registers the service's recurring jobs under fixed
 * ids. Start first raises the HTTP connection limits and checks the database pool size, then
 * builds the server through the factory and adds or updates each recurring job, with cron strings
 * built from the current settings. Because the ids are fixed, re-registering a job replaces its
 * schedule rather than adding a second copy. Restart disposes the current server and runs Start
 * again, and Dispose stops the server the same way.
 */
using System;
using System.Linq;
using System.Net;
using EnsureThat;
using Hangfire;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Dashboard.Services;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.Jobs;
using ZentaNor.LDService.SyncService.Jobs.Lookup;
using ZentaNor.LDService.SyncService.Jobs.Maintenance;
using ZentaNor.LDService.SyncService.Jobs.Maintenance.Retention;
using ZentaNor.LDService.SyncService.Properties;
using ZentaNor.Rest.Client.Helpers;

namespace ZentaNor.LDService.SyncService.Dashboard
{
    public class JobServerService : Disposable, IJobServerService
    {
        /// <summary>
        /// Null until Start runs, and set back to null by Stop.
        /// </summary>
        private BackgroundJobServer backgroundJobServer;
        private readonly IBackgroundJobServerFactory backgroundServerFactory;
        private readonly ISettingsService settingsService;
        private readonly IStorageContextFactory storageContextFactory;
        private readonly ILoggerProvider loggerProvider;
        private readonly IServiceSettingsManager serviceSettingsManager;
        /// <summary>
        /// Set by Dispose so that later Dispose calls do nothing.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Each dependency is checked with EnsureArg, so a null argument throws here and never
        /// reaches the jobs.
        /// </summary>
        public JobServerService(
            [NotNull] IBackgroundJobServerFactory backgroundServerFactory,
            [NotNull] IStorageContextFactory storageContextFactory,
            [NotNull] ISettingsService settingsService,
            [NotNull] ILoggerProvider loggerProvider,
            [NotNull] IServiceSettingsManager serviceSettingsManager)
        {
            EnsureArg.IsNotNull(backgroundServerFactory);
            EnsureArg.IsNotNull(storageContextFactory);
            EnsureArg.IsNotNull(settingsService);
            EnsureArg.IsNotNull(loggerProvider);
            EnsureArg.IsNotNull(serviceSettingsManager);
            this.backgroundServerFactory = backgroundServerFactory;
            this.storageContextFactory = storageContextFactory;
            this.settingsService = settingsService;
            this.loggerProvider = loggerProvider;
            this.serviceSettingsManager = serviceSettingsManager;
        }

        /// <summary>
        /// The limit is the worker count plus two, so 4 workers give 6 connections. It is applied
        /// to the API URL of every host in HostSettings and then to the process-wide default, and
        /// it only ever raises a limit.
        /// </summary>
        private void SetupConnectionsLimit()
        {
            int connectionsLimit = settingsService.GetWorkersCount() + 2;

            // The storage context is disposed once the host names have been read.
            using (var context = storageContextFactory.GetStorageContext())
            {
                foreach (var hostName in context.HostSettings.Select(h => h.HostName))
                {
                    ConfigureServicePoint(new Uri(NdApiUrlFormatHelper.GetUrlForHost(hostName, EnvironmentHelper.UseApiPrefix, false)), connectionsLimit);
                }
            }

            // Raising the default as well covers hosts that are not listed in HostSettings. An
            // existing higher default is kept, as with a single service point.
            ServicePointManager.DefaultConnectionLimit = Math.Max(connectionsLimit, ServicePointManager.DefaultConnectionLimit);
        }

        /// <summary>
        /// Throws if the limit is zero or negative. FindServicePoint returns the ServicePoint that
        /// .NET uses for that URI, and Math.Max keeps any larger limit already set. For example, an
        /// existing limit of 10 with a new limit of 6 stays at 10.
        /// </summary>
        private static void ConfigureServicePoint([NotNull] Uri uri, int connectionsLimit)
        {
            Ensure.Any.IsNotNull(uri, nameof(uri));
            Ensure.Comparable.IsGt(connectionsLimit, 0, nameof(connectionsLimit));

            var servicePoint = ServicePointManager.FindServicePoint(uri);

            servicePoint.ConnectionLimit = Math.Max(connectionsLimit, servicePoint.ConnectionLimit);
        }

        /// <summary>
        /// The null-conditional call lets Stop run before Start or twice in a row. After the first
        /// call the field is null, so nothing further is disposed.
        /// </summary>
        private void Stop()
        {
            backgroundJobServer?.Dispose();
            backgroundJobServer = null;
        }

        /// <summary>
        /// The connection limits and the pool-size check run before the server is created, so they
        /// are in place before any worker runs a job.
        /// </summary>
        public void Start()
        {
            SetupConnectionsLimit();
            CheckDatabaseConnectionLimitation();
            backgroundJobServer = backgroundServerFactory.GetBackgroundJobServer();

            // The settings flag is cleared right after enqueueing, so the one-off deletion is
            // queued on one start only and not on later restarts.
            if (serviceSettingsManager.ShouldStartDeleteFlexstoreVersionsContentJob())
            {
                DeleteFlexstoreVersionsContentJob.EnqueueForCabinetsWithGlobalFiltering(storageContextFactory, loggerProvider.SyncService);
                serviceSettingsManager.SetShouldStartDeleteFlexstoreVersionsContentJob(false);
            }

            // While synchronization is paused these three jobs are not added or triggered.
            // Registrations made earlier are not removed here.
            if (!serviceSettingsManager.GetIsSynchronizationPaused())
            {
                EnqueueCabinetsForSync();
                EnqueueSynchronizeUsersAndGroupsJob();
                EnqueueSynchronizeLookupTablesJob();
            }

            // The retention, statistics, email and cleanup jobs are set up whether or not
            // synchronization is paused.
            EnqueueOrRemoveServiceLogsRetentionJob();
            EnqueueServiceStatisticsJob();
            EnqueueServiceSyncSessionsRetentionJob();

            EnqueueEmailNotificationsJobs();

            EnqueueCleanupFailedJobs();
        }

        public void Restart()
        {
            Stop();
            Start();
        }

        /// <summary>
        /// Registers the cabinet sync on the "synchronization" queue with a cron derived from the
        /// sync frequency. Trigger then enqueues one run at once instead of waiting for the first
        /// scheduled time.
        /// </summary>
        public void EnqueueCabinetsForSync()
        {
            this.loggerProvider.SyncService.Debug(Resource.AddingOrUpdatingRecurrentTask, Resource.CabinetSynchronizationTask, "SynchronizeChangesTask");
            var cron = GetCronExpressionForSyncSettings();
            RecurringJob.AddOrUpdate<SynchronizeChangesJob>("SynchronizeChangesTask", job => job.Execute(JobCancellationToken.Null), cron, null, "synchronization");
            this.loggerProvider.SyncService.Debug(Resource.TriggerRecurentTask, Resource.CabinetSynchronizationTask, "SynchronizeChangesTask");
            RecurringJob.Trigger("SynchronizeChangesTask");
        }

        /// <summary>
        /// Runs every four hours on the "synchronization" queue and passes 500 as the job's first
        /// argument. It is not triggered at start.
        /// </summary>
        private void EnqueueCleanupFailedJobs()
        {
            loggerProvider.SyncService.Debug(Resource.AddingOrUpdatingRecurrentTask, Resource.CleanUpFailedJobTask, "CleanUpFailedJobTask");
            RecurringJob.AddOrUpdate<CleanupFailedJobs>("CleanUpFailedJobTask", job => job.Execute(500, JobCancellationToken.Null), ServiceCron.HourInterval(4), null, "synchronization");
        }

        /// <summary>
        /// Maps the sync frequency setting to a cron string. Only Daily reads the start time: 02:30
        /// gives Daily(2, 30). Any other enum value throws ArgumentOutOfRangeException, which
        /// escapes from Start or from EnqueueCabinetsForSync.
        /// </summary>
        private string GetCronExpressionForSyncSettings()
        {
            var frequency = settingsService.GetSyncFrequency();

            switch (frequency)
            {
                case Common.Enums.SyncFrequency.HalfAHour:
                    return ServiceCron.HalfAnHourInterval();
                case Common.Enums.SyncFrequency.EveryHour:
                    return ServiceCron.Hourly();
                case Common.Enums.SyncFrequency.Every2Hours:
                    return ServiceCron.HourInterval(2);
                case Common.Enums.SyncFrequency.Every6Hours:
                    return ServiceCron.HourInterval(6);
                case Common.Enums.SyncFrequency.Daily:
                    var syncStartTimeSpan = settingsService.GetSyncStartTime();

                    return ServiceCron.Daily(syncStartTimeSpan.Hours, syncStartTimeSpan.Minutes);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Hourly is passed as a method group, so Hangfire receives a delegate that produces the
        /// cron string. The job goes on the "forcesync" queue and is triggered immediately.
        /// </summary>
        public void EnqueueServiceStatisticsJob()
        {
            loggerProvider.SyncService.Debug(Resource.AddingOrUpdatingRecurrentTask, Resource.CalculateServiceStatisticsTask, "ServiceStatisticsTask");
            RecurringJob.AddOrUpdate<StatisticsJob>("ServiceStatisticsTask", job => job.Execute(JobCancellationToken.Null), ServiceCron.Hourly, null, "forcesync");
            loggerProvider.SyncService.Debug(Resource.TriggerRecurentTask, Resource.CalculateServiceStatisticsTask, "ServiceStatisticsTask");
            RecurringJob.Trigger("ServiceStatisticsTask");
        }

        /// <summary>
        /// The retention job runs daily at the configured cleaning time. Unlike the sync jobs, it
        /// is not triggered on registration.
        /// </summary>
        public void EnqueueServiceSyncSessionsRetentionJob()
        {
            this.loggerProvider.SyncService.Debug(Resource.AddingOrUpdatingRecurrentTask, Resource.CabinetSynchronizationSessionsRetentionTask, "ServiceSyncSessionsRetentionTask");

            var cron = GetCronExpressionForSyncSessionsRetentionJob();
            RecurringJob.AddOrUpdate<SyncSessionsRetentionJob>("ServiceSyncSessionsRetentionTask", job => job.Execute(JobCancellationToken.Null), cron, null, "forcesync");
        }

        /// <summary>
        /// When logs retention is disabled the recurring job is removed by id, so a schedule
        /// registered earlier stops firing. RemoveIfExists does nothing if the job was never added.
        /// </summary>
        public void EnqueueOrRemoveServiceLogsRetentionJob()
        {
            if (serviceSettingsManager.GetLogsRetentionEnabled())
            {
                loggerProvider.SyncService.Debug(Resource.AddingOrUpdatingRecurrentTask, Resource.LogsRetentionTask, "ServiceLogsRetentionTask");
                var cron = GetCronExpressionForLogsRetensionJob();
                RecurringJob.AddOrUpdate<LogsRetentionJob>("ServiceLogsRetentionTask", job => job.Execute(JobCancellationToken.Null), cron, null, "forcesync");
            }
            else
            {
                RecurringJob.RemoveIfExists("ServiceLogsRetentionTask");
            }
        }

        /// <summary>
        /// Both notification jobs share one daily cron built from the notification start time. When
        /// notifications are disabled both are removed, so neither can be left running alone.
        /// </summary>
        public void EnqueueEmailNotificationsJobs()
        {
            if (settingsService.GetIsEmailNotificationsEnabled())
            {
                var cron = GetCronExpressionForEmailNotificationSettings();
                loggerProvider.SyncService.Debug(Resource.AddingOrUpdatingRecurrentTask, Resource.CheckCredentialsExpiredTask, "ServiceExpiredCredentialsTask");
                RecurringJob.AddOrUpdate<CheckCredentialExpirationJob>("ServiceExpiredCredentialsTask", job => job.Execute(JobCancellationToken.Null), cron, null, "forcesync");
                loggerProvider.SyncService.Debug(Resource.AddingOrUpdatingRecurrentTask, Resource.SendDailyStatisticsTask, "ServiceDailyStatisticsTask");
                RecurringJob.AddOrUpdate<SendDailyStatisticsJob>("ServiceDailyStatisticsTask", job => job.Execute(JobCancellationToken.Null), cron, null, "forcesync");
            }
            else
            {
                RecurringJob.RemoveIfExists("ServiceDailyStatisticsTask");
                RecurringJob.RemoveIfExists("ServiceExpiredCredentialsTask");
            }
        }

        /// <summary>
        /// Registers the users-and-groups job on the "synchronization" queue and triggers one run
        /// immediately.
        /// </summary>
        public void EnqueueSynchronizeUsersAndGroupsJob()
        {
            loggerProvider.SyncService.Debug(Resource.AddingOrUpdatingRecurrentTask, Resource.UsersAndGroupsSynchronizationTask, "SynchronizeUsersAndGroupsTask");
            var cron = GetCronExpressionForSyncUsersAndGroupsSettings();
            RecurringJob.AddOrUpdate<SynchronizeUsersAndGroupsJob>("SynchronizeUsersAndGroupsTask", job => job.Execute(JobCancellationToken.Null), cron, null, "synchronization");
            loggerProvider.SyncService.Debug(Resource.TriggerRecurentTask, Resource.UsersAndGroupsSynchronizationTask, "SynchronizeUsersAndGroupsTask");
            RecurringJob.Trigger("SynchronizeUsersAndGroupsTask");
        }

        /// <summary>
        /// The lookup-table job is scheduled only and not triggered, so its first run waits for the
        /// cron time.
        /// </summary>
        public void EnqueueSynchronizeLookupTablesJob()
        {
            loggerProvider.SyncService.Debug(Resource.AddingOrUpdatingRecurrentTask, Resource.SynchronizationLookupTablesTask, "SynchronizeLookupTablesJobTask");
            var cron = GetCronExpressionForLookupTablesSettings();
            RecurringJob.AddOrUpdate<SynchronizeLookupTablesJob>("SynchronizeLookupTablesJobTask", job => job.Execute(JobCancellationToken.Null), cron, null, "synchronization");
        }

        /// <summary>
        /// Same shape as the sync frequency mapping. Only Daily uses the lookup start time, and the
        /// fixed intervals ignore it. Unknown values throw ArgumentOutOfRangeException.
        /// </summary>
        private string GetCronExpressionForLookupTablesSettings()
        {
            var syncFrequency = settingsService.GetSyncLookupFrequency();
            switch (syncFrequency)
            {
                case Common.Enums.SyncLookupFrequency.Daily:
                    var time = settingsService.GetSyncLookupStartTime();
                    return ServiceCron.Daily(time.Hours, time.Minutes);
                case Common.Enums.SyncLookupFrequency.Every12Hours:
                    return ServiceCron.HourInterval(12);
                case Common.Enums.SyncLookupFrequency.Every8Hours:
                    return ServiceCron.HourInterval(8);
                case Common.Enums.SyncLookupFrequency.Every4Hours:
                    return ServiceCron.HourInterval(4);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Only the Hours and Minutes of the TimeSpan are used, so any seconds or days in it are
        /// dropped.
        /// </summary>
        private string GetCronExpressionForEmailNotificationSettings()
        {
            var emailNotificationStartTime = settingsService.GetEmailNotificationStartTime();
            return ServiceCron.Daily(emailNotificationStartTime.Hours, emailNotificationStartTime.Minutes);
        }

        /// <summary>
        /// Builds a daily cron from the logs cleaning time. As above, only hours and minutes count.
        /// </summary>
        private string GetCronExpressionForLogsRetensionJob()
        {
            var cleaningScheduleTime = settingsService.GetLogsCleaningScheduleTime();
            return ServiceCron.Daily(cleaningScheduleTime.Hours, cleaningScheduleTime.Minutes);
        }

        /// <summary>
        /// Builds a daily cron from the sync sessions cleaning time, using hours and minutes only.
        /// </summary>
        private string GetCronExpressionForSyncSessionsRetentionJob()
        {
            var cleaningScheduleTime = settingsService.GetSyncSessionsCleaningScheduleTime();
            return ServiceCron.Daily(cleaningScheduleTime.Hours, cleaningScheduleTime.Minutes);
        }

        /// <summary>
        /// Maps the users-and-groups frequency. Daily reads its own start time, the interval values
        /// use fixed hour steps, and any other value throws ArgumentOutOfRangeException.
        /// </summary>
        private string GetCronExpressionForSyncUsersAndGroupsSettings()
        {
            var syncFrequency = settingsService.GetSyncUsersAndGroupsFrequency();
            switch (syncFrequency)
            {
                case Common.Enums.SyncUsersAndGroupsFrequency.Daily:
                    var time = settingsService.GetSyncUsersAndGroupsStartTime();
                    return ServiceCron.Daily(time.Hours, time.Minutes);
                case Common.Enums.SyncUsersAndGroupsFrequency.Every12Hours:
                    return ServiceCron.HourInterval(12);
                case Common.Enums.SyncUsersAndGroupsFrequency.Every8Hours:
                    return ServiceCron.HourInterval(8);
                case Common.Enums.SyncUsersAndGroupsFrequency.Every4Hours:
                    return ServiceCron.HourInterval(4);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The recommended pool size is derived from the same worker count used for the HTTP
        /// limits. A smaller configured pool only produces a warning and does not stop Start.
        /// </summary>
        private void CheckDatabaseConnectionLimitation()
        {
            var recommendedPoolSize = EnvironmentHelper.GetRecommendedDatabaseConnectionMaxPoolSize(settingsService.GetWorkersCount());
            var currentPoolSize = EnvironmentHelper.GetCurrentDatabaseMaxPoolSize();

            if (currentPoolSize < recommendedPoolSize)
            {
                loggerProvider.SyncService.Warn(Resource.DatabaseConnectionMaxPoolSizeWarning, currentPoolSize, recommendedPoolSize);
            }
        }

        /// <summary>
        /// Stop runs only when disposing is true. The flag is set in either case, so a second
        /// Dispose does not stop the server again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    Stop();
                }
            }
            disposed = true;
        }
    }
}
