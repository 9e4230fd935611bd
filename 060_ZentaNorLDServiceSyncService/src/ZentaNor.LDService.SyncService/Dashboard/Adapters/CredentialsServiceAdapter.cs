/*
 * Extends the credentials service with overloads that also take the dashboard user's name. Each
 * overload first runs the base operation and only then writes an audit entry with the user, an
 * action key and a message built from the credentials' name and id, so an operation that throws
 * leaves no entry. All dependencies go to the base constructor; only the audit logger is kept
 * here.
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
    /// The credentials service, writing the credentials that a dashboard user adds, renews or removes into the audit log.
    /// </summary>
    public class CredentialsServiceAdapter : CredentialsService, ICredentialsServiceAdapter
    {
        private readonly NLog.ILogger auditLogger;

        public CredentialsServiceAdapter(IOperationalDradaZosFactory clientsFactory, IStorageContextFactory storageContextFactory, IStorageService storageService,
            IIdentityManager identityManager, ILoggerProvider loggerProvider)
            : base(clientsFactory, storageContextFactory, storageService, identityManager, loggerProvider)
        {
            auditLogger = loggerProvider.Audit;
        }

        public CredentialsModel AddCredentials(string name, int hostId, string code, string userName)
        {
            // Three arguments select the base overload; the four-argument form is this method
            // itself.
            var credentials = AddCredentials(name, hostId, code);
            // If the base returns null, string.Format renders the null name and id as empty text,
            // so the entry is still written.
            auditLogger.LogAuditAction(userName, Resource.Audit_AddCredentialsKey, string.Format(Resource.Audit_AddCredentials, credentials?.Name, credentials?.Id));
            return credentials;
        }

        public CredentialsModel RemoveCredentials(int credentialsId, bool deleteContent, string userName)
        {
            var credentials = RemoveCredentials(credentialsId, deleteContent);
            // The id comes from the argument, so it appears in the message even when the returned
            // credentials are null.
            auditLogger.LogAuditAction(userName, Resource.Audit_RemoveCredentialsKey, string.Format(Resource.Audit_RemoveCredentials, credentials?.Name, credentialsId));
            return credentials;
        }

        public CredentialsModel ChangeCredentials(int id, string code, string userName)
        {
            var credentials = ChangeCredentials(id, code);
            // As with removal, the id is the argument and the name may be empty when nothing is
            // returned.
            auditLogger.LogAuditAction(userName, Resource.Audit_UpdateCredentialsKey, string.Format(Resource.Audit_UpdateCredentials, credentials?.Name, id));
            return credentials;
        }
    }
}
