/*
 * Adds audited overloads to the settings service: each setter takes the new value and the
 * dashboard user's name, stores the value through the base setter of the same name, then writes an
 * audit entry whose message carries the value. Several setters share one action key and differ
 * only in their message text: schedule and worker settings use the sync frequency key, retention
 * settings use the logs retention key, and email notification settings use the SMTP key. Values
 * are formatted by string.Format defaults, so an enum shows its member name, a bool shows True or
 * False, and a TimeSpan of two and a half hours shows as 02:30:00.
 */
using System;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Dashboard.Services.Adapters;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.Properties;

namespace ZentaNor.LDService.SyncService.Dashboard.Adapters
{
    /// <summary>
    /// The settings service, writing each change that a dashboard user makes into the audit log.
    /// </summary>
    public class SettingsServiceAdapter : SettingsService, ISettingsServiceAdapter
    {
        private readonly NLog.ILogger auditLogger;

        public SettingsServiceAdapter(IServiceSettingsManager serviceSettingsManager, IStorageContextFactory storageContextFactory, ILoggerProvider loggerProvider)
            : base(serviceSettingsManager, storageContextFactory, loggerProvider)
        {
            auditLogger = loggerProvider.Audit;
        }

        public void SetGlobalFilter(FilterModel filterModel, string userName)
        {
            // The filter itself is not written into the audit message; the entry only records that
            // the global filter changed.
            SetGlobalFilter(filterModel);
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateGlobalFilteringKey, Resource.Audit_UpdateGlobalFiltering);
        }

        public void SetStorageLocation(string value, string userName)
        {
            SetStorageLocation(value);
            // The new storage location string goes into the message as given.
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateGlobalStorageLocationKey, string.Format(Resource.Audit_UpdateGlobalStorageLocation, value));
        }

        public void SetSyncLookupStartTime(TimeSpan syncSyncLookupStartTime, string userName)
        {
            SetSyncLookupStartTime(syncSyncLookupStartTime);
            // The lookup start time shares the sync frequency key with the other scheduling
            // setters below.
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateSyncFrequencyKey, string.Format(Resource.Audit_UpdateLookupSyncFrequencyTime, syncSyncLookupStartTime));
        }

        public void SetSyncLookupFrequency(SyncLookupFrequency syncLookupFrequency, string userName)
        {
            SetSyncLookupFrequency(syncLookupFrequency);
            // The enum value is rendered by its member name in the message.
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateSyncFrequencyKey, string.Format(Resource.Audit_UpdateLookupSyncFrequency, syncLookupFrequency));
        }

        public void SetSyncFrequency(SyncFrequency syncFrequency, string userName)
        {
            SetSyncFrequency(syncFrequency);
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateSyncFrequencyKey, string.Format(Resource.Audit_UpdateSyncFrequency, syncFrequency));
        }

        public void SetSyncStartTime(TimeSpan syncStartTime, string userName)
        {
            SetSyncStartTime(syncStartTime);
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateSyncFrequencyKey, string.Format(Resource.Audit_UpdateSyncFrequencyTime, syncStartTime));
        }

        public void SetWorkersCount(int workersCount, string userName)
        {
            SetWorkersCount(workersCount);
            // The worker count is audited under the sync frequency key, not under a key of its
            // own.
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateSyncFrequencyKey, string.Format(Resource.Audit_UpdateSyncFrequencyWorkersCount, workersCount));
        }

        public void SetSyncUsersAndGroupsFrequency(SyncUsersAndGroupsFrequency syncUsersAndGroupsFrequency, string userName)
        {
            SetSyncUsersAndGroupsFrequency(syncUsersAndGroupsFrequency);
            // Users and groups scheduling also falls under the sync frequency key, with its own
            // message template.
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateSyncFrequencyKey, string.Format(Resource.Audit_UpdateUsersAndGroupsSyncFrequency, syncUsersAndGroupsFrequency));
        }

        public void SetSyncUsersAndGroupsStartTime(TimeSpan syncUsersAndGroupsStartTime, string userName)
        {
            SetSyncUsersAndGroupsStartTime(syncUsersAndGroupsStartTime);
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateSyncFrequencyKey, string.Format(Resource.Audit_UpdateUsersAndGroupsSyncFrequencyTime, syncUsersAndGroupsStartTime));
        }

        public void SetLogsCleaningScheduleTime(TimeSpan logsCleaningScheduleTime, string userName)
        {
            SetLogsCleaningScheduleTime(logsCleaningScheduleTime);
            // Log cleaning time uses the logs retention key, as do the other retention setters.
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateLogsRetentionSettingsKey, string.Format(Resource.Audit_UpdateLogsRetentionTime, logsCleaningScheduleTime));
        }

        public void SetSyncSessionsCleaningScheduleTime(TimeSpan syncSessionsCleaningScheduleTime, string userName)
        {
            SetSyncSessionsCleaningScheduleTime(syncSessionsCleaningScheduleTime);
            // Sync session cleaning is audited under the logs retention key as well.
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateLogsRetentionSettingsKey, string.Format(Resource.Audit_UpdateSyncSessionsRetentionTime, syncSessionsCleaningScheduleTime));
        }

        public void SetSmtpSettings(SmtpSettingsModel smtpSettings, string userName)
        {
            SetSmtpSettings(smtpSettings);
            // Only the server and port go into the message; no other SMTP fields are written to
            // the audit log.
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateSmtpSettingsKey, string.Format(Resource.Audit_UpdateSmtpSettings, smtpSettings.Server, smtpSettings.Port));
        }

        public void SetLogsRetentionPolicy(RetentionPolicy policy, string userName)
        {
            SetLogsRetentionPolicy(policy);
            // The policy's period and amount are written as separate message arguments.
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateLogsRetentionSettingsKey, string.Format(Resource.Audit_UpdateLogsRetentionSettings, policy.Period, policy.Amount));
        }

        public void SetSyncSessionsRetentionPolicy(RetentionPolicy policy, string userName)
        {
            SetSyncSessionsRetentionPolicy(policy);
            // Same shape as the logs policy, but with the sync sessions message under the same
            // logs retention key.
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateLogsRetentionSettingsKey, string.Format(Resource.Audit_UpdateSyncSessionsRetentionSettings, policy.Period, policy.Amount));
        }

        public void SetEmailNotifications(bool isEnabledEmailNotifications, string userName)
        {
            SetEmailNotifications(isEnabledEmailNotifications);
            // Enabling or disabling notifications is audited under the SMTP key, with the flag
            // shown as True or False.
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateSmtpSettingsKey, string.Format(Resource.Audit_EnableDisableEmailNotifications, isEnabledEmailNotifications));
        }

        public void SetEmailNotificationStartTime(TimeSpan notificationStartTime, string userName)
        {
            SetEmailNotificationStartTime(notificationStartTime);
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateSmtpSettingsKey, string.Format(Resource.Audit_UpdateEmailNotificationsTime, notificationStartTime));
        }

        public void SetLogsRetention(bool isEnabledJob, string userName)
        {
            SetLogsRetention(isEnabledJob);
            // The flag is the one passed in, shown as True or False, under the logs retention key.
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateLogsRetentionSettingsKey, string.Format(Resource.Audit_EnableDisableLogsRetention, isEnabledJob));
        }
    }
}
