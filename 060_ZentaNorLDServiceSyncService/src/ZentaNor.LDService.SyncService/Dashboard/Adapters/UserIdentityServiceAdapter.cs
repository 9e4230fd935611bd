/*
 * Adds audited overloads to the service user service: each runs the base add or remove, then
 * writes an audit entry with the dashboard user's name and the identity type and name of the user
 * or group concerned.
 */
using System.Collections.Generic;
using ZentaNor.LDService.Common.Security;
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
    /// The service users, writing the users and groups that a dashboard user gives or takes access into the audit log.
    /// </summary>
    public class UserIdentityServiceAdapter : UserIdentityService, IUserIdentityServiceAdapter
    {
        private readonly NLog.ILogger auditLogger;

        public UserIdentityServiceAdapter(IStorageContextFactory storageContextFactory, ILoggerProvider loggerProvider)
            : base(storageContextFactory)
        {
            auditLogger = loggerProvider.Audit;
        }

        public ServiceUserModel AddServiceUser(string name, IdentityTypes identityType, List<string> claimsList, string userName)
        {
            var serviceUser = AddServiceUser(name, identityType, claimsList);
            // The message is built from the arguments, so it does not depend on what the base
            // returns.
            auditLogger.LogAuditAction(userName, Resource.Audit_AddUserGroupKey, string.Format(Resource.Audit_AddUserGroup, identityType, name));
            return serviceUser;
        }

        public ServiceUserModel RemoveServiceUser(int id, string userName)
        {
            var serviceUser = RemoveServiceUser(id);
            // The message is built from the returned user, so a null result leaves both the
            // identity type and the name empty in the entry.
            auditLogger.LogAuditAction(userName, Resource.Audit_RemoveUserGroupKey, string.Format(Resource.Audit_RemoveUserGroup, serviceUser?.IdentityType, serviceUser?.Name));
            return serviceUser;
        }
    }
}
