/*
 * Adds audited overloads to the storage service for adding, removing and updating cabinets. Each
 * overload runs the base operation with the same arguments minus the user's name, then writes an
 * audit entry that names the cabinet; only removal also records whether content was deleted, and
 * only removal returns the base result.
 */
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
    /// The storage service, writing the cabinets that a dashboard user adds, changes or removes into the audit log.
    /// </summary>
    public class StorageServiceAdapter : StorageService, IStorageServiceAdapter
    {
        private readonly NLog.ILogger auditLogger;

        public StorageServiceAdapter(IOperationalDradaZosFactory clientsFactory, IStorageContextFactory storageContextFactory, IIdentityManager identityManager,
            ILoggerProvider loggerProvider, IHangfireSetStorage hangfireSetStorage)
            : base(clientsFactory, storageContextFactory, identityManager, loggerProvider, hangfireSetStorage)
        {
            auditLogger = loggerProvider.Audit;
        }

        public void AddCabinet(int credentialId, string cabinetId, bool useGlobalStorageLocation, string storageLocation, bool useGlobalFilters,
            FilterModel customFilter, string userName)
        {
            // Storage location and filter values are not written to the audit message; only the
            // cabinet id is.
            AddCabinet(credentialId, cabinetId, useGlobalStorageLocation, storageLocation, useGlobalFilters, customFilter);
            auditLogger.LogAuditAction(userName, Resource.Audit_AddCabinetKey, string.Format(Resource.Audit_AddCabinet, cabinetId));
        }

        public string RemoveCabinet(string cabinetId, bool deleteContent, string userName)
        {
            // The string the base returns is handed back unchanged after the entry is written.
            var result = RemoveCabinet(cabinetId, deleteContent);
            // For cabinet "c1" removed with content, the message is given "c1" and True.
            auditLogger.LogAuditAction(userName, Resource.Audit_RemoveCabinetKey, string.Format(Resource.Audit_RemoveCabinet, cabinetId, deleteContent));
            return result;
        }

        public void UpdateCabinet(string cabinetId, bool useGlobalStorageLocation, string storageLocation, bool useGlobalFilters, FilterModel customFilter,
            string userName)
        {
            UpdateCabinet(cabinetId, useGlobalStorageLocation, storageLocation, useGlobalFilters, customFilter);
            // The message records only which cabinet changed, not its new settings.
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateCabinetSettingsKey, string.Format(Resource.Audit_UpdateCabinetSettings, cabinetId));
        }
    }
}
