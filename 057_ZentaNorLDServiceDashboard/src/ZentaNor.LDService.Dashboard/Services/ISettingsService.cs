/*
 * Pairs a getter with a setter for each dashboard setting, such as the global filter, storage
 * location, SMTP, worker count, the sync, lookup and user-and-group schedules, retention policies
 * and email notifications. It also has one read-only query for log filter sources.
 */
namespace ZentaNor.LDService.Dashboard.Services
{
    #region Usings

    using System;

    using ZentaNor.LDService.Common;
    using ZentaNor.LDService.Common.Annotations;
    using ZentaNor.LDService.Common.Enums;
    using ZentaNor.LDService.Common.Models;
    using ZentaNor.LDService.Dashboard.Models;

    #endregion

    public interface ISettingsService
    {
        /// <summary>
        /// The global filter read here is the default that cabinets fall back to when they use
        /// global filters.
        /// </summary>
        FilterModel GetGlobalFilter();

        void SetGlobalFilter([NotNull] FilterModel filterModel);

        string GetStorageLocation();

        void SetStorageLocation([NotNullOrWhiteSpace] string value);

        SmtpSettingsModel GetSmtpSettings();

        void SetSmtpSettings([NotNull] SmtpSettingsModel smtpSettings);

        int GetWorkersCount();

        void SetWorkersCount(int workersCount);

        SyncFrequency GetSyncFrequency();

        void SetSyncFrequency([NotNull] SyncFrequency syncFrequency);

        TimeSpan GetSyncStartTime();

        void SetSyncStartTime(TimeSpan syncStartTime);

        SyncUsersAndGroupsFrequency GetSyncUsersAndGroupsFrequency();

        void SetSyncUsersAndGroupsFrequency([NotNull] SyncUsersAndGroupsFrequency syncUsersAndGroupsFrequency);

        TimeSpan GetSyncUsersAndGroupsStartTime();

        void SetSyncUsersAndGroupsStartTime(TimeSpan syncUsersAndGroupsStartTime);

        /// <summary>
        /// Sync sessions and logs keep separate RetentionPolicy values with separate getters and
        /// setters.
        /// </summary>
        RetentionPolicy GetSyncSessionsRetentionPolicy();

        RetentionPolicy GetLogsRetentionPolicy();

        void SetSyncSessionsRetentionPolicy([NotNull] RetentionPolicy policy);

        void SetLogsRetentionPolicy([NotNull] RetentionPolicy policy);

        SyncLookupFrequency GetSyncLookupFrequency();

        void SetSyncLookupFrequency([NotNull] SyncLookupFrequency syncLookupFrequency);

        TimeSpan GetSyncLookupStartTime();

        void SetSyncLookupStartTime(TimeSpan syncSyncLookupStartTime);

        TimeSpan GetEmailNotificationStartTime();

        void SetEmailNotificationStartTime(TimeSpan notificationStartTime);

        /// <summary>
        /// The setter and getter for notifications use different names, SetEmailNotifications and
        /// GetIsEmailNotificationsEnabled, but work on the same flag.
        /// </summary>
        void SetEmailNotifications(bool isEnabledEmailNotifications);

        bool GetIsEmailNotificationsEnabled();

        /// <summary>
        /// Marked NotNull, so callers may use the returned LogFilter without a null check.
        /// </summary>
        [NotNull]
        LogFilter GetDashboardFilterSources();

        TimeSpan GetLogsCleaningScheduleTime();

        void SetLogsCleaningScheduleTime(TimeSpan logsCleaningScheduleTime);

        TimeSpan GetSyncSessionsCleaningScheduleTime();

        void SetSyncSessionsCleaningScheduleTime(TimeSpan syncSessionsCleaningScheduleTime);

        /// <summary>
        /// Turns the logs retention job on or off; GetLogsRetentionEnabled reads it back.
        /// </summary>
        void SetLogsRetention(bool isEnabledJob);

        bool GetLogsRetentionEnabled();
    }
}
