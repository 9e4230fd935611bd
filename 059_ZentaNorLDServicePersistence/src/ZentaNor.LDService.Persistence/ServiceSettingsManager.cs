/*
 * Stores service-wide settings as string key/value rows, and each read or write opens its own
 * storage context. Setters turn their value into a string and upsert it by key: bools, numbers,
 * enums and TimeSpans go through ToString, and complex models are stored as JSON. Getters parse
 * the row back and fall back to a default when the row is missing or cannot be parsed. A few
 * getters return null instead, so callers can tell an unset flag from an explicit false. Nothing
 * is cached, so every getter call queries the database.
 */
using System;
using System.Linq;
using EnsureThat;
using Newtonsoft.Json;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ServiceSetting = ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.ServiceSetting;
using EnumSyncUsersAndGroupsFrequency = ZentaNor.LDService.Common.Enums.SyncUsersAndGroupsFrequency;

namespace ZentaNor.LDService.Persistence
{
    public class ServiceSettingsManager : IServiceSettingsManager
    {
        /// <summary>
        /// This is computed once, when the class is first used, not on each call. The default start
        /// time is the UTC time of day one minute before that moment. For example, first use at
        /// 09:30:20 UTC gives 09:29:20 for every later missing setting, and first use at 00:00:30
        /// wraps to 23:59:30.
        /// </summary>
        private static readonly TimeSpan utcNowTimeSpanMinusOneMinute = DateTime.UtcNow.AddMinutes(-1).TimeOfDay;
        /// <summary>
        /// These fallback values for the two retention policies apply only when their JSON rows are
        /// absent.
        /// </summary>
        private const int SyncSessionsRetentionPeriodDefault = 14;
        private const int SyncSessionsRetentionAmountDefault = 1000;
        private const int LogsRetentionPeriodDefault = 14;
        private const int LogsRetentionAmountDefault = 100000;

        public string GetStorageLocation()
        {
            // Returns null when the row is missing; the other getters use the same ?. pattern to
            // treat a missing row as an absent value.
            return GetSetting("StorageLocation")?.Value;
        }

        public void SetStorageLocation([NotNullOrWhiteSpace] string location)
        {
            Ensure.That(location, nameof(location)).IsNotNullOrWhiteSpace();

            string validatedPath;
            // The input is stored only if PathHelper can turn it into a rooted full path, and the
            // normalized path is saved rather than the raw input.
            if (PathHelper.TryGetRootedFullPath(location, out validatedPath))
            {
                AddOrUpdateSetting("StorageLocation", validatedPath);
            }
            else
            {
                // The exception message is only the parameter name.
                throw new ArgumentException(nameof(location));
            }
        }

        public string GetDashboardUri()
        {
            return GetSetting("DashboardUri")?.Value;
        }

        public void SetDashboardUri([NotNullOrWhiteSpace] string dashboardUri)
        {
            Ensure.That(dashboardUri, nameof(dashboardUri)).IsNotNullOrWhiteSpace();
            AddOrUpdateSetting("DashboardUri", dashboardUri);
        }

        public Smtp GetSmtp()
        {
            // There is no default here: the method returns null when the Smtp row is missing.
            return JsonDeserialize<Smtp>("Smtp");
        }

        public void SetSmtp([NotNull] Smtp smtp)
        {
            Ensure.That(smtp, nameof(smtp)).IsNotNull();
            var smtpSerialized = JsonConvert.SerializeObject(smtp);
            // The whole object is stored as JSON, and GetSmtp reads it back with the same
            // serializer defaults.
            AddOrUpdateSetting("Smtp", smtpSerialized);
        }

        public bool GetIsSynchronizationPaused()
        {
            // Ordinal comparison with "True", which is what bool.ToString writes in the setter. A
            // missing row or any other text, including lowercase "true", reads as not paused.
            return string.Equals(GetSetting("IsSynchronizationPaused")?.Value, bool.TrueString);
        }

        public void SetIsSynchronizationPaused(bool isPaused)
        {
            AddOrUpdateSetting("IsSynchronizationPaused", isPaused.ToString());
        }

        public int GetWorkersCount()
        {
            // A missing or non-integer value falls back to twice the processor count, e.g. 16 on
            // an 8-core machine. Unlike values that go through the setter, this default is not
            // bounded by MaxAllowedWorkersCount.
            return int.TryParse(GetSetting("WorkersCount")?.Value, out var workersCount)
                ? workersCount
                : Environment.ProcessorCount * 2;
        }

        public void SetWorkersCount(int workersCount)
        {
            // Accepted range is 1 to MaxAllowedWorkersCount inclusive.
            Ensure.That(workersCount, nameof(workersCount)).IsGt(0);
            Ensure.That(workersCount, nameof(workersCount)).IsLte(EnvironmentHelper.MaxAllowedWorkersCount);
            AddOrUpdateSetting("WorkersCount", workersCount.ToString());
        }

        public SyncFrequency GetSyncFrequency()
        {
            // This Enum.TryParse overload is case sensitive and also accepts numeric strings. A
            // missing row or an unknown name gives EveryDay.
            return Enum.TryParse(GetSetting("SyncFrequency")?.Value, out SyncFrequency syncFrequency)
                ? syncFrequency
                : SyncFrequency.EveryDay;
        }

        public void SetSyncFrequency(SyncFrequency syncFrequency)
        {
            AddOrUpdateSetting("SyncFrequency", syncFrequency.ToString());
        }

        public TimeSpan GetSyncStartTime()
        {
            // A missing or unparsable value gives the one-minute-before-first-use time cached at
            // startup, not the current time.
            return TimeSpan.TryParse(GetSetting("SyncStartTime")?.Value, out var syncStartTime)
                ? syncStartTime
                : utcNowTimeSpanMinusOneMinute;
        }

        public void SetSyncStartTime(TimeSpan syncStartTime)
        {
            // TimeSpan.ToString writes the constant format, e.g. 06:30:00 or 1.02:00:00, which
            // TryParse in the getter reads back.
            AddOrUpdateSetting("SyncStartTime", syncStartTime.ToString());
        }

        public EnumSyncUsersAndGroupsFrequency GetSyncUsersAndGroupsFrequency()
        {
            // Same parsing and EveryDay fallback as the sync frequency, under its own key.
            return Enum.TryParse(GetSetting("SyncUsersAndGroupsFrequency")?.Value, out EnumSyncUsersAndGroupsFrequency syncFrequency)
                ? syncFrequency
                : EnumSyncUsersAndGroupsFrequency.EveryDay;
        }

        public void SetSyncUsersAndGroupsFrequency([NotNull] EnumSyncUsersAndGroupsFrequency syncUsersAndGroupsFrequency)
        {
            AddOrUpdateSetting("SyncUsersAndGroupsFrequency", syncUsersAndGroupsFrequency.ToString());
        }

        public TimeSpan GetSyncUsersAndGroupsStartTime()
        {
            return TimeSpan.TryParse(GetSetting("SyncUsersAndGroupsStartTime")?.Value, out var syncStartTime)
                ? syncStartTime
                : utcNowTimeSpanMinusOneMinute;
        }

        public void SetSyncUsersAndGroupsStartTime(TimeSpan syncUsersAndGroupsStartTime)
        {
            AddOrUpdateSetting("SyncUsersAndGroupsStartTime", syncUsersAndGroupsStartTime.ToString());
        }

        [NotNull]
        public RetentionPolicy GetSyncSessionsRetentionPolicy()
        {
            // A missing row yields Period 14 and Amount 1000. A stored row is deserialized as it
            // is, so fields absent from its JSON keep RetentionPolicy's own initial values rather
            // than these constants.
            return JsonDeserialize<RetentionPolicy>("SyncSessionsRetentionPolicy") ?? new RetentionPolicy { Period = SyncSessionsRetentionPeriodDefault, Amount = SyncSessionsRetentionAmountDefault };
        }

        public void SetSyncSessionsRetentionPolicy([NotNull] RetentionPolicy policy)
        {
            Ensure.That(policy, nameof(policy)).IsNotNull();
            var policySerialized = JsonConvert.SerializeObject(policy);
            AddOrUpdateSetting("SyncSessionsRetentionPolicy", policySerialized);
        }

        [NotNull]
        public RetentionPolicy GetLogsRetentionPolicy()
        {
            // Same fallback rule, with Period 14 and Amount 100000 when the row is missing.
            return JsonDeserialize<RetentionPolicy>("LogsRetentionPolicy") ?? new RetentionPolicy { Period = LogsRetentionPeriodDefault, Amount = LogsRetentionAmountDefault };
        }

        public void SetLogsRetentionPolicy([NotNull] RetentionPolicy policy)
        {
            Ensure.That(policy, nameof(policy)).IsNotNull();
            var policySerialized = JsonConvert.SerializeObject(policy);
            AddOrUpdateSetting("LogsRetentionPolicy", policySerialized);
        }

        public SyncLookupFrequency GetSyncLookupFrequency()
        {
            // The fallback here is EveryWeek, unlike the EveryDay default of the other two
            // frequencies.
            return Enum.TryParse(GetSetting("SyncLookupFrequency")?.Value, out SyncLookupFrequency syncLookupFrequency)
                ? syncLookupFrequency
                : SyncLookupFrequency.EveryWeek;
        }
        public void SetSyncLookupFrequency([NotNull]SyncLookupFrequency syncLookupFrequency)
        {
            AddOrUpdateSetting("SyncLookupFrequency", syncLookupFrequency.ToString());
        }

        public TimeSpan GetSyncLookupStartTime()
        {
            return TimeSpan.TryParse(GetSetting("SyncLookupStartTime")?.Value, out var syncLookupStartTime)
                ? syncLookupStartTime
                : utcNowTimeSpanMinusOneMinute;
        }

        public void SetSyncLookupStartTime(TimeSpan syncSyncLookupStartTime)
        {
            AddOrUpdateSetting("SyncLookupStartTime", syncSyncLookupStartTime.ToString());
        }

        public TimeSpan GetEmailNotificationStartTime()
        {
            return TimeSpan.TryParse(GetSetting("EmailNotificationStartTime")?.Value, out var emailNotificationsStartTime)
                ? emailNotificationsStartTime
                : new TimeSpan(12, 00,00); // default is 12:00 noon
        }

        public void SetEmailNotificationStartTime(TimeSpan notificationStartTime)
        {
            AddOrUpdateSetting("EmailNotificationStartTime", notificationStartTime.ToString());
        }

        public void SetEmailNotifications(bool isEnabledEmailNotifications)
        {
            AddOrUpdateSetting("EmailNotificationsEnabled", isEnabledEmailNotifications.ToString());
        }

        public bool GetIsEmailNotificationsEnabled()
        {
            // A missing or unparsable value reads as disabled. bool.TryParse ignores case, so
            // "true" and "True" both count as enabled.
            return bool.TryParse(GetSetting("EmailNotificationsEnabled")?.Value, out var emailNotificationsEnabled)
                ? emailNotificationsEnabled
                : false;
        }


        [NotNull]
        public FilterModel GetGlobalFilter()
        {
            // FilterModel.Default is returned when no filter is stored.
            return JsonDeserialize<FilterModel>("GlobalFilters") ?? FilterModel.Default;
        }

        public void SetGlobalFilter([NotNull] FilterModel filterModel)
        {
            Ensure.That(filterModel, nameof(filterModel)).IsNotNull();

            // Every check runs before anything is written, so a rejected filter leaves the stored
            // one unchanged.
            if (filterModel.DoNotSyncOlder && !filterModel.FilteringDateUtc.HasValue)
            {
                throw new InvalidOperationException("FilteringDateUtc should be specified if DoNotSyncOlder is true");
            }

            // A Custom flex store choice needs a non-empty list only on the side that
            // FlexStoreLocation selects; the list for the other side is not checked.
            if (filterModel.FlexStoreLocation == FlexStoreLocationOptions.Exclude &&
                filterModel.ExcludeFlexStoreType == FlexStoreOptions.Custom &&
                (filterModel.ExcludeCustomFlexStores == null || !filterModel.ExcludeCustomFlexStores.Any()))
            {
                throw new InvalidOperationException("ExcludeCustomFlexStores should be specified if FlexStoreLocation is Exclude and FlexStoreOptions.Custom");
            }

            if (filterModel.FlexStoreLocation == FlexStoreLocationOptions.Include &&
                filterModel.IncludeFlexStoreType == FlexStoreOptions.Custom &&
                (filterModel.IncludeCustomFlexStores == null || !filterModel.IncludeCustomFlexStores.Any()))
            {
                throw new InvalidOperationException("IncludeCustomFlexStores should be specified if FlexStoreLocation is Include and FlexStoreOptions.Custom");
            }

            var filterModelSerialized = JsonConvert.SerializeObject(filterModel);
            AddOrUpdateSetting("GlobalFilters", filterModelSerialized);
        }

        [NotNull]
        public ProxyModel GetProxySettings()
        {
            // Falls back to ProxyModel.Default when unset; the setter only rejects null.
            return JsonDeserialize<ProxyModel>("ProxySettings") ?? ProxyModel.Default;
        }


        public void SetProxySettings([NotNull] ProxyModel proxySettings)
        {
            Ensure.That(proxySettings, nameof(proxySettings)).IsNotNull();

            var proxyModelSerialized = JsonConvert.SerializeObject(proxySettings);
            AddOrUpdateSetting("ProxySettings", proxyModelSerialized);
        }

        private static ServiceSetting GetSetting(string settingName)
        {
            using (var dbContext = new LdServiceStorageDbContext())
            {
                // Find looks up the primary key, so the setting name is the key. The entity
                // outlives the disposed context, and callers read only its Value.
                return dbContext.ServiceSettings.Find(settingName);
            }
        }

        private static void AddOrUpdateSetting(string key, string value)
        {
            using (var dbContext = new LdServiceStorageDbContext())
            {
                // Upsert: a missing key becomes a new row and an existing row has its Value
                // overwritten, then one SaveChanges issues the INSERT or UPDATE.
                var setting = dbContext.ServiceSettings.Find(key);
                if (setting == null)
                {
                    setting = new ServiceSetting { Key = key };
                    dbContext.ServiceSettings.Add(setting);
                }

                setting.Value = value;
                dbContext.SaveChanges();
            }
        }

        private static T JsonDeserialize<T>(string settingName)
        {
            var jsonString = GetSetting(settingName)?.Value;
            // A missing row returns default(T), which is null for the model types used here, so
            // the callers' ?? defaults apply. A stored JSON null also gives null, and malformed
            // JSON makes the deserializer throw.
            return ReferenceEquals(jsonString, null) ? default(T) : JsonConvert.DeserializeObject<T>(jsonString);
        }

        public TimeSpan GetLogsCleaningScheduleTime()
        {
            return TimeSpan.TryParse(GetSetting("LogsCleaningScheduleTime")?.Value, out var retentionScheduleTime)
                ? retentionScheduleTime
                : new TimeSpan(00, 00, 00); // default is 12:00 midnight
        }

        public void SetLogsCleaningScheduleTime(TimeSpan logsCleaningScheduleTime)
        {
            AddOrUpdateSetting("LogsCleaningScheduleTime", logsCleaningScheduleTime.ToString());
        }

        public TimeSpan GetSyncSessionsCleaningScheduleTime()
        {
            // The key is SyncSessionCleaningScheduleTime in both the getter and the setter. The
            // value falls back to midnight when unset or unparsable.
            return TimeSpan.TryParse(GetSetting("SyncSessionCleaningScheduleTime")?.Value, out var syncSessionCleaningScheduleTime)
                ? syncSessionCleaningScheduleTime
                : new TimeSpan(00, 00, 00);
        }

        public void SetSyncSessionsCleaningScheduleTime(TimeSpan logsCleaningScheduleTime)
        {
            AddOrUpdateSetting("SyncSessionCleaningScheduleTime", logsCleaningScheduleTime.ToString());
        }

        public bool? GetShouldRepopulateFailedJobsTrackerOnStart()
        {
            // Null means the flag was never set or could not be parsed, which leaves the default
            // to the caller.
            if (bool.TryParse(GetSetting("ShouldRepopulateFailedJobsTrackerOnStart")?.Value, out var shouldRepopulateFailedJobsTrackerOnStart))
            {
                return shouldRepopulateFailedJobsTrackerOnStart;
            }

            return null;
        }

        public void SetShouldRepopulateFailedJobsTrackerOnStart(bool shouldRepopulateFailedJobsTrackerOnStart)
        {
            AddOrUpdateSetting("ShouldRepopulateFailedJobsTrackerOnStart", shouldRepopulateFailedJobsTrackerOnStart.ToString());
        }

        public bool ShouldStartDeleteFlexstoreVersionsContentJob()
        {
            if (bool.TryParse(GetSetting("ShouldStartDeleteFlexstoreVersionsContentJob")?.Value, out var shouldStartDeleteFlexstoreVersionsContentJob))
            {
                return shouldStartDeleteFlexstoreVersionsContentJob;
            }

            // An unset or unparsable value reads as false.
            return false;
        }

        public void SetShouldStartDeleteFlexstoreVersionsContentJob(bool shouldStartDeleteFlexstoreVersionsContentJob)
        {
            AddOrUpdateSetting("ShouldStartDeleteFlexstoreVersionsContentJob", shouldStartDeleteFlexstoreVersionsContentJob.ToString());
        }

        public void SetLogsRetention(bool isEnabledJob)
        {
            AddOrUpdateSetting("LogsRetentionJobEnabled", isEnabledJob.ToString());
        }

        public bool GetLogsRetentionEnabled()
        {
            if (bool.TryParse(GetSetting("LogsRetentionJobEnabled")?.Value, out var logsRetentionJobEnabled))
            {
                return logsRetentionJobEnabled;
            }

            // Unlike the other flags, an unset or unparsable value reads as enabled.
            return true;
        }

        public bool? GetDocumentDuplicatesCheckerEnabled()
        {
            // The stored key names the on-start duplicate check; null when unset, as with the
            // repopulate flags.
            if (bool.TryParse(GetSetting("ShouldCheckForDocumentDuplicatesOnStart")?.Value,
                out var shouldCheckForDocumentDuplicatesOnStart))
            {
                return shouldCheckForDocumentDuplicatesOnStart;
            }

            return null;
        }

        public void SetDocumentDuplicatesChecker(bool isEnabled)
        {
            AddOrUpdateSetting("ShouldCheckForDocumentDuplicatesOnStart", isEnabled.ToString());
        }

        public bool? GetShouldRepopulateCabinetsForRawSyncOnStart()
        {
            // Null when the flag is unset or unparsable.
            if (bool.TryParse(GetSetting("ShouldRepopulateCabinetsForRawSyncOnStart")?.Value, out var isEnabled))
            {
                return isEnabled;
            }

            return null;
        }

        public void SetShouldRepopulateCabinetsForRawSyncOnStart(bool isEnabled)
        {
            AddOrUpdateSetting("ShouldRepopulateCabinetsForRawSyncOnStart", isEnabled.ToString());
        }
    }
}
