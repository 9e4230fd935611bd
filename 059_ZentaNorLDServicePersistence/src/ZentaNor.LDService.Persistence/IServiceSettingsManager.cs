/*
 * Declares read and write access to the service's stored settings, nearly all of it as Get/Set
 * pairs over one value each. Start and schedule times use TimeSpan, the frequencies use their own
 * types, and the filter and proxy settings travel as whole model objects. Three getters return
 * bool? while their setters take bool, so a caller of those getters must handle null as a third
 * result.
 */
using System;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;

namespace ZentaNor.LDService.Persistence
{
    public interface IServiceSettingsManager
    {
        string GetStorageLocation();

        void SetStorageLocation(string location);

        string GetDashboardUri();

        void SetDashboardUri(string dashboardUri);

        Smtp GetSmtp();

        void SetSmtp(Smtp smtp);

        /// <summary>
        /// One flag for the whole service: neither method takes a cabinet or any other id.
        /// </summary>
        bool GetIsSynchronizationPaused();

        void SetIsSynchronizationPaused(bool isPaused);

        int GetWorkersCount();

        void SetWorkersCount(int workersCount);

        SyncFrequency GetSyncFrequency();

        void SetSyncFrequency(SyncFrequency syncFrequency);

        TimeSpan GetSyncStartTime();

        void SetSyncStartTime(TimeSpan syncStartTime);

        SyncUsersAndGroupsFrequency GetSyncUsersAndGroupsFrequency();

        void SetSyncUsersAndGroupsFrequency(SyncUsersAndGroupsFrequency syncUsersAndGroupsFrequency);

        TimeSpan GetSyncUsersAndGroupsStartTime();

        void SetSyncUsersAndGroupsStartTime(TimeSpan syncUsersAndGroupsStartTime);

        /// <summary>
        /// Sync sessions and logs each have their own RetentionPolicy, which is read and written
        /// separately.
        /// </summary>
        RetentionPolicy GetSyncSessionsRetentionPolicy();

        void SetSyncSessionsRetentionPolicy(RetentionPolicy policy);

        RetentionPolicy GetLogsRetentionPolicy();

        void SetLogsRetentionPolicy(RetentionPolicy policy);

        SyncLookupFrequency GetSyncLookupFrequency();

        void SetSyncLookupFrequency(SyncLookupFrequency syncLookupFrequency);

        TimeSpan GetSyncLookupStartTime();

        void SetSyncLookupStartTime(TimeSpan syncSyncLookupStartTime);

        TimeSpan GetEmailNotificationStartTime();

        void SetEmailNotificationStartTime(TimeSpan notificationStartTime);

        /// <summary>
        /// The names differ here: SetEmailNotifications pairs with GetIsEmailNotificationsEnabled
        /// below.
        /// </summary>
        void SetEmailNotifications(bool isEnabledEmailNotifications);

        bool GetIsEmailNotificationsEnabled();

        FilterModel GetGlobalFilter();

        void SetGlobalFilter(FilterModel filterModel);

        ProxyModel GetProxySettings();

        void SetProxySettings(ProxyModel proxySettings);

        TimeSpan GetLogsCleaningScheduleTime();

        void SetLogsCleaningScheduleTime(TimeSpan logsCleaningScheduleTime);

        TimeSpan GetSyncSessionsCleaningScheduleTime();

        void SetSyncSessionsCleaningScheduleTime(TimeSpan logsCleaningScheduleTime);

        bool? GetShouldRepopulateFailedJobsTrackerOnStart();

        void SetShouldRepopulateFailedJobsTrackerOnStart(bool shouldRepopulateFailedJobsTrackerOnStart);

        /// <summary>
        /// This getter has no Get prefix. It pairs with
        /// SetShouldStartDeleteFlexstoreVersionsContentJob and returns a plain bool.
        /// </summary>
        bool ShouldStartDeleteFlexstoreVersionsContentJob();

        void SetShouldStartDeleteFlexstoreVersionsContentJob(bool shouldStartDeleteFlexstoreVersionsContentJob);

        /// <summary>
        /// Pairs with GetLogsRetentionEnabled below.
        /// </summary>
        void SetLogsRetention(bool isEnabledJob);

        bool GetLogsRetentionEnabled();

        bool? GetDocumentDuplicatesCheckerEnabled();

        void SetDocumentDuplicatesChecker(bool isEnabled);

        bool? GetShouldRepopulateCabinetsForRawSyncOnStart();

        void SetShouldRepopulateCabinetsForRawSyncOnStart(bool isEnabled);
    }
}
