/*
 * Adds audited overloads to the service monitor for forcing, resuming and pausing synchronization,
 * each in a service-wide form taking only the user's name and a per-cabinet form that also takes
 * the cabinet id. Every overload calls the base operation first and then writes an audit entry:
 * service-wide forms use a fixed message, while cabinet forms put the cabinet id into theirs. The
 * WithAudit suffix keeps the signatures apart, since a one-string overload named
 * ForceSynchronization(userName) would clash with the base ForceSynchronization(cabinetId).
 */
using ZentaNor.LDService.Dashboard.Services;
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
    /// The service monitor, writing the synchronizations that a dashboard user starts, pauses or resumes into the audit log.
    /// </summary>
    public class ServiceMonitorAdapter : ServiceMonitor, IServiceMonitorAdapter
    {
        private readonly NLog.ILogger auditLogger;

        public ServiceMonitorAdapter(IStorageContextFactory storageContextFactory, IServiceSettingsManager serviceSettingsManager, IJobServerService jobServerService,
            ILoggerProvider loggerProvider)
            : base(storageContextFactory, serviceSettingsManager, jobServerService, loggerProvider)
        {
            auditLogger = loggerProvider.Audit;
        }

        public void ForceSynchronizationWithAudit(string userName)
        {
            // Service-wide: no cabinet is named, so the audit message needs no formatting.
            ForceSynchronization();
            auditLogger.LogAuditAction(userName, Resource.Audit_ServiceForceSyncKey, Resource.Audit_ServiceForceSync);
        }

        public void ForceSynchronizationWithAudit(string cabinetId, string userName)
        {
            // The cabinet id goes into both the base call and the audit message.
            ForceSynchronization(cabinetId);
            auditLogger.LogAuditAction(userName, Resource.Audit_CabinetForceSyncKey, string.Format(Resource.Audit_CabinetForceSync, cabinetId));
        }

        public void ResumeSynchronizationWithAudit(string userName)
        {
            ResumeSynchronization();
            auditLogger.LogAuditAction(userName, Resource.Audit_ServiceResumeSyncKey, Resource.Audit_ServiceResumeSync);
        }

        public void ResumeSynchronizationWithAudit(string cabinetId, string userName)
        {
            ResumeSynchronization(cabinetId);
            auditLogger.LogAuditAction(userName, Resource.Audit_CabinetResumeSyncKey, string.Format(Resource.Audit_CabinetResumeSync, cabinetId));
        }

        public void PauseSynchronizeChangesWithAudit(string userName)
        {
            // Pausing stops the synchronization of changes; the audit key and message differ from
            // those of forcing and resuming.
            PauseSynchronizeChanges();
            auditLogger.LogAuditAction(userName, Resource.Audit_ServicePauseSyncKey, Resource.Audit_ServicePauseSync);
        }

        public void PauseSynchronizeChangesWithAudit(string cabinetId, string userName)
        {
            PauseSynchronizeChanges(cabinetId);
            auditLogger.LogAuditAction(userName, Resource.Audit_CabinetPauseSyncKey, string.Format(Resource.Audit_CabinetPauseSync, cabinetId));
        }
    }
}
