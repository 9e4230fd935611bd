/*
 * Gives the dashboard read and write access to service settings, mostly by passing each get or set
 * straight to the service settings manager. A few calls add their own work. The workers count is
 * capped at the environment maximum, SMTP settings are converted between the dashboard model and
 * the stored Smtp entity, and the dashboard log filter is built from app config. Changing the
 * global filter in a way that affects FlexStore filtering queues a content-deletion job for
 * cabinets that use global filtering, which is why the storage factory and logger provider are
 * kept.
 */
using EnsureThat;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Dashboard.Services;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.Jobs;
using ZentaNor.LDService.SyncService.Properties;
using System;
using System.Linq;

namespace ZentaNor.LDService.SyncService.Dashboard
{
    public class SettingsService : ISettingsService
    {
        private readonly IServiceSettingsManager serviceSettingsManager;
        private readonly IStorageContextFactory storageContextFactory;
        /// <summary>
        /// Used only to give the queued deletion job the sync-service logger.
        /// </summary>
        private readonly ILoggerProvider loggerProvider;

        public SettingsService([NotNull] IServiceSettingsManager serviceSettingsManager,
                                [NotNull] IStorageContextFactory storageContextFactory,
                                [NotNull] ILoggerProvider loggerProvider)
        {
            // Each dependency is checked when the service is built, so a missing one fails at once
            // rather than at first use.
            Ensure.Any.IsNotNull(serviceSettingsManager, nameof(serviceSettingsManager));
            Ensure.Any.IsNotNull(storageContextFactory, nameof(storageContextFactory));
            Ensure.Any.IsNotNull(loggerProvider, nameof(loggerProvider));

            this.serviceSettingsManager = serviceSettingsManager;
            this.storageContextFactory = storageContextFactory;
            this.loggerProvider = loggerProvider;
        }

        public string GetStorageLocation()
        {
            return serviceSettingsManager.GetStorageLocation();
        }

        public void SetStorageLocation(string value)
        {
            serviceSettingsManager.SetStorageLocation(value);
        }

        public SmtpSettingsModel GetSmtpSettings()
        {
            var smtpSettings = serviceSettingsManager.GetSmtp();
            // Null means no SMTP settings are stored yet, and the dashboard receives null rather
            // than an empty model.
            return smtpSettings == null ? null : smtpSettings.ToDashboardModel();
        }

        public void SetSmtpSettings([NotNull] SmtpSettingsModel smtpSettings)
        {
            Ensure.Any.IsNotNull(smtpSettings, nameof(smtpSettings));

            // Each field, including the password, is copied into a new storage entity, so the
            // stored record matches the dashboard model field for field.
            var smtp = new Smtp
            {
                ConnectionSecurity = smtpSettings.ConnectionSecurity,
                Port = smtpSettings.Port,
                Server = smtpSettings.Server,
                From = smtpSettings.From,
                Password = smtpSettings.Password,
                To = smtpSettings.To,
                RequiresAuthentication = smtpSettings.RequiresAuthentication,
                UseDefaultCredentials = smtpSettings.UseDefaultCredentials,
                UserName = smtpSettings.UserName
            };

            serviceSettingsManager.SetSmtp(smtp);
        }

        public int GetWorkersCount()
        {
            // A stored value above the environment maximum is reported as the maximum. For
            // example, a stored 16 with a limit of 8 returns 8. The stored value itself is not
            // changed.
            return Math.Min(EnvironmentHelper.MaxAllowedWorkersCount, serviceSettingsManager.GetWorkersCount());
        }
        
        public void SetWorkersCount(int workersCount)
        {
            serviceSettingsManager.SetWorkersCount(workersCount);
        }

        public SyncFrequency GetSyncFrequency()
        {
            return serviceSettingsManager.GetSyncFrequency();
        }

        public void SetSyncFrequency(SyncFrequency syncFrequency)
        {
            serviceSettingsManager.SetSyncFrequency(syncFrequency);
        }

        public TimeSpan GetSyncStartTime()
        {
            return serviceSettingsManager.GetSyncStartTime();
        }

        public void SetSyncStartTime(TimeSpan syncStartTime)
        {
            serviceSettingsManager.SetSyncStartTime(syncStartTime);
        }

        public SyncUsersAndGroupsFrequency GetSyncUsersAndGroupsFrequency()
        {
            return serviceSettingsManager.GetSyncUsersAndGroupsFrequency();
        }

        public void SetSyncUsersAndGroupsFrequency([NotNull] SyncUsersAndGroupsFrequency syncUsersAndGroupsFrequency)
        {
            // Passed through unchanged. Checking or validating the value is left to the settings
            // manager.
            serviceSettingsManager.SetSyncUsersAndGroupsFrequency(syncUsersAndGroupsFrequency);
        }

        public TimeSpan GetSyncUsersAndGroupsStartTime()
        {
            return serviceSettingsManager.GetSyncUsersAndGroupsStartTime();
        }

        public void SetSyncUsersAndGroupsStartTime(TimeSpan syncUsersAndGroupsStartTime)
        {
            serviceSettingsManager.SetSyncUsersAndGroupsStartTime(syncUsersAndGroupsStartTime);
        }

        public RetentionPolicy GetSyncSessionsRetentionPolicy()
        {
            return serviceSettingsManager.GetSyncSessionsRetentionPolicy();
        }

        public RetentionPolicy GetLogsRetentionPolicy()
        {
            return serviceSettingsManager.GetLogsRetentionPolicy();
        }

        public void SetSyncSessionsRetentionPolicy([NotNull] RetentionPolicy policy)
        {
            // Retention policy setters reject null before anything reaches the settings manager.
            Ensure.Any.IsNotNull(policy, nameof(policy));
            serviceSettingsManager.SetSyncSessionsRetentionPolicy(policy);
        }

        public void SetLogsRetentionPolicy([NotNull] RetentionPolicy policy)
        {
            Ensure.Any.IsNotNull(policy, nameof(policy));
            serviceSettingsManager.SetLogsRetentionPolicy(policy);
        }

        public SyncLookupFrequency GetSyncLookupFrequency()
        {
            return serviceSettingsManager.GetSyncLookupFrequency();
        }

        public void SetSyncLookupFrequency([NotNull] SyncLookupFrequency syncLookupFrequency)
        {
            serviceSettingsManager.SetSyncLookupFrequency(syncLookupFrequency);
        }

        public TimeSpan GetSyncLookupStartTime()
        {
            return serviceSettingsManager.GetSyncLookupStartTime();
        }

        public void SetSyncLookupStartTime(TimeSpan syncSyncLookupStartTime)
        {
            serviceSettingsManager.SetSyncLookupStartTime(syncSyncLookupStartTime);
        }

        public TimeSpan GetEmailNotificationStartTime()
        {
            return serviceSettingsManager.GetEmailNotificationStartTime();
        }

        public void SetEmailNotificationStartTime(TimeSpan notificationStartTime)
        {
            serviceSettingsManager.SetEmailNotificationStartTime(notificationStartTime);
        }

        public void SetEmailNotifications(bool isEnabledEmailNotifications)
        {
            serviceSettingsManager.SetEmailNotifications(isEnabledEmailNotifications);
        }

        public bool GetIsEmailNotificationsEnabled()
        {
            return serviceSettingsManager.GetIsEmailNotificationsEnabled();
        }

        [NotNull]
        public LogFilter GetDashboardFilterSources()
        {
            // The first argument of LogFilter gets the configured levels and the second the
            // configured sources, the same order ApplyLogsFilter in LogService uses.
            var sources = GetFilterFromAppConfig(EnvironmentHelper.LogLevels, nameof(EnvironmentHelper.LogLevels));
            var levels = GetFilterFromAppConfig(EnvironmentHelper.LogSources, nameof(EnvironmentHelper.LogSources));
            return new LogFilter(sources, levels);
        }

        private static System.Collections.Generic.List<string> GetFilterFromAppConfig(string value, string key)
        {
            try
            {
                // "*" means no restriction and becomes null, as does a missing value. Otherwise
                // the comma-separated entries are kept as given, without trimming, so blank
                // entries can remain.
                return Equals("*", value) ? null : value?.Split(',').ToList();
            }
            catch (Exception e)
            {
                // A failure is logged against the config key and yields null, the same result as
                // "*".
                LoggerProvider.Default.Dashboard.Error(e, Properties.Resource.UnableToGetDisplayLogFilter, key);
            }

            return null;
        }

        public FilterModel GetGlobalFilter()
        {
            return serviceSettingsManager.GetGlobalFilter();
        }

        public void SetGlobalFilter([NotNull] FilterModel filterModel)
        {
            // The comparison must run before saving, because once the new filter is stored
            // GetGlobalFilter would return it and the change would not be seen.
            var flexStoreFilterChanged = filterModel.IsFlexStoreFilteringChanged(GetGlobalFilter());

            serviceSettingsManager.SetGlobalFilter(filterModel);

            if (!flexStoreFilterChanged)
            {
                return;
            }

            // Runs only after the new filter is stored, so the queued job works against the
            // updated settings.
            DeleteFlexstoreVersionsContentJob.EnqueueForCabinetsWithGlobalFiltering(storageContextFactory, loggerProvider.SyncService);
        }

        public TimeSpan GetLogsCleaningScheduleTime()
        {
            return serviceSettingsManager.GetLogsCleaningScheduleTime();
        }

        public void SetLogsCleaningScheduleTime(TimeSpan logsCleaningScheduleTime)
        {
            // Only the schedule time changes here. Whether log cleaning runs is switched
            // separately through SetLogsRetention.
            serviceSettingsManager.SetLogsCleaningScheduleTime(logsCleaningScheduleTime);
        }

        public TimeSpan GetSyncSessionsCleaningScheduleTime()
        {
            return serviceSettingsManager.GetSyncSessionsCleaningScheduleTime();
        }

        public void SetSyncSessionsCleaningScheduleTime(TimeSpan syncSessionsCleaningScheduleTime)
        {
            serviceSettingsManager.SetSyncSessionsCleaningScheduleTime(syncSessionsCleaningScheduleTime);
        }

        public void SetLogsRetention(bool isEnabledJob)
        {
            // Switches the log retention job on or off. Its policy and schedule time stay as
            // stored.
            serviceSettingsManager.SetLogsRetention(isEnabledJob);
        }

        public bool GetLogsRetentionEnabled()
        {
            return serviceSettingsManager.GetLogsRetentionEnabled();
        }
    }
}
