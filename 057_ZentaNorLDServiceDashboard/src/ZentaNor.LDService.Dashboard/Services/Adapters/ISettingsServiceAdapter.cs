/*
 * Extends the settings service contract with one overload of every setter it declares, each adding
 * a final userName that must not be null or whitespace. The getters are inherited unchanged, so
 * reads go through ISettingsService and writes can go through either signature.
 */
namespace ZentaNor.LDService.Dashboard.Services.Adapters
{
    #region Usings

    using System;

    using ZentaNor.LDService.Common.Annotations;
    using ZentaNor.LDService.Common.Enums;
    using ZentaNor.LDService.Common.Models;
    using ZentaNor.LDService.Dashboard.Models;

    #endregion

    public interface ISettingsServiceAdapter : ISettingsService
    {
        /// <summary>
        /// Reference-type values such as the filter, frequencies, SMTP settings and retention
        /// policies are marked NotNull.
        /// </summary>
        void SetGlobalFilter([NotNull] FilterModel filterModel, [NotNullOrWhiteSpace] string userName);

        void SetStorageLocation([NotNullOrWhiteSpace] string value, [NotNullOrWhiteSpace] string userName);

        /// <summary>
        /// TimeSpan and bool values are structs and carry no annotation; any range check on a time
        /// of day is left to implementations.
        /// </summary>
        void SetSyncLookupStartTime(TimeSpan syncSyncLookupStartTime, [NotNullOrWhiteSpace] string userName);

        void SetSyncLookupFrequency([NotNull] SyncLookupFrequency syncLookupFrequency,
            [NotNullOrWhiteSpace] string userName);

        void SetSyncFrequency([NotNull] SyncFrequency syncFrequency, [NotNullOrWhiteSpace] string userName);

        void SetSyncStartTime(TimeSpan syncStartTime, [NotNullOrWhiteSpace] string userName);

        /// <summary>
        /// workersCount is a plain int with no declared bounds here, so zero or negative values are
        /// not excluded by the signature.
        /// </summary>
        void SetWorkersCount(int workersCount, [NotNullOrWhiteSpace] string userName);

        void SetSyncUsersAndGroupsFrequency([NotNull] SyncUsersAndGroupsFrequency syncUsersAndGroupsFrequency,
            [NotNullOrWhiteSpace] string userName);

        void SetSyncUsersAndGroupsStartTime(TimeSpan syncUsersAndGroupsStartTime, [NotNullOrWhiteSpace] string userName);

        void SetLogsCleaningScheduleTime(TimeSpan logsCleaningScheduleTime, [NotNullOrWhiteSpace] string userName);

        void SetSyncSessionsCleaningScheduleTime(TimeSpan syncSessionsCleaningScheduleTime,
            [NotNullOrWhiteSpace] string userName);

        void SetSmtpSettings([NotNull] SmtpSettingsModel smtpSettings, [NotNullOrWhiteSpace] string userName);

        /// <summary>
        /// Logs and sync sessions each have their own retention policy setter, and both use the
        /// same RetentionPolicy type.
        /// </summary>
        void SetLogsRetentionPolicy([NotNull] RetentionPolicy policy, [NotNullOrWhiteSpace] string userName);

        void SetSyncSessionsRetentionPolicy([NotNull] RetentionPolicy policy, [NotNullOrWhiteSpace] string userName);

        void SetEmailNotifications(bool isEnabledEmailNotifications, [NotNullOrWhiteSpace] string userName);

        void SetEmailNotificationStartTime(TimeSpan notificationStartTime, [NotNullOrWhiteSpace] string userName);

        /// <summary>
        /// isEnabledJob sets the same flag that GetLogsRetentionEnabled reads on the base
        /// interface.
        /// </summary>
        void SetLogsRetention(bool isEnabledJob, [NotNullOrWhiteSpace] string userName);
    }
}
