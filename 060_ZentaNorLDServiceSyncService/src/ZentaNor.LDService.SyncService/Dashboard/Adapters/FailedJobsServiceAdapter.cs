/*
 * Adds audited overloads to the failed jobs service: each takes the job ids and the dashboard
 * user's name, runs the base delete or requeue, then writes one audit entry listing all the ids,
 * comma-separated. The base class is built with no arguments.
 */
using System.Collections.Generic;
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
    /// The failed jobs, writing the jobs that a dashboard user deletes or queues again into the audit log.
    /// </summary>
    public class FailedJobsServiceAdapter : FailedJobsService, IFailedJobsServiceAdapter
    {
        private readonly NLog.ILogger auditLogger;

        public FailedJobsServiceAdapter(ILoggerProvider loggerProvider)
        {
            auditLogger = loggerProvider.Audit;
        }

        public void DeleteFailedJobs(IEnumerable<string> jobsId, string userName)
        {
            // The ids are copied once so that a lazy sequence is not enumerated twice and the
            // audited ids are exactly those handled; for ids "5" and "9" the message gets "5, 9".
            var jobs = new List<string>(jobsId);
            DeleteFailedJobs(jobs);
            auditLogger.LogAuditAction(userName, Resource.Audit_DeleteJobsKey, string.Format(Resource.Audit_DeleteJobs, string.Join(", ", jobs)));
        }

        public void RequeueFailedJobs(IEnumerable<string> jobsId, string userName)
        {
            var jobs = new List<string>(jobsId);
            RequeueFailedJobs(jobs);
            auditLogger.LogAuditAction(userName, Resource.Audit_RequeueJobsKey, string.Format(Resource.Audit_RequeueJobs, string.Join(", ", jobs)));
        }
    }
}
