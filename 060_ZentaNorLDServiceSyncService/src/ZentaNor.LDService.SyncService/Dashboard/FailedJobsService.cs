/*
 * Reads and manages failed jobs through the current Hangfire job storage. Service-wide queries use
 * the monitoring API's failed job list, which already carries the failure time and exception text.
 * Cabinet queries read job ids from a set whose key JobParameterHelper derives from the cabinet
 * id, then fetch each job's details and take the failure data from its state history. Both paths
 * map to the same model, with cabinet and document ids read back from the job's arguments.
 * Deletion and requeueing go through BackgroundJob, one id at a time.
 */
using System.Collections.Generic;
using System.Linq;
using Hangfire;
using Hangfire.Storage;
using Hangfire.Storage.Monitoring;
using ZentaNor.LDService.Dashboard.Models;
using ZentaNor.LDService.Dashboard.Services;
using ZentaNor.LDService.SyncService.JobFilters;

namespace ZentaNor.LDService.SyncService.Dashboard
{
    /// <summary>
    /// The failed jobs of the job storage, all of them or those of a cabinet (tracked in the cabinet's failed jobs set).
    /// </summary>
    public class FailedJobsService : IFailedJobsService
    {
        public List<FailedJobsModel> GetFailedJobs(int startIndex, int count)
        {
            // Paging here is done by the storage; each entry pairs a job id with its failed job
            // data.
            return JobStorage.Current.GetMonitoringApi().FailedJobs(startIndex, count)
                .Select(job => ToModel(job.Key, job.Value))
                .ToList();
        }

        public List<FailedJobsModel> GetFailedJobs(int startIndex, int count, string cabinetId)
        {
            var monitoringApi = JobStorage.Current.GetMonitoringApi();
            // The whole set is loaded, then paged in memory: startIndex 20 with count 10 yields
            // the 21st to 30th ids, and each yields one details lookup.
            return GetCabinetFailedJobIds(cabinetId)
                .Skip(startIndex)
                .Take(count)
                .Select(id => ToModel(id, monitoringApi.JobDetails(id)))
                .ToList();
        }

        public long GetFailedJobsCount()
        {
            return JobStorage.Current.GetMonitoringApi().FailedCount();
        }

        public long GetFailedJobsCount(string cabinetId)
        {
            // GetSetCount exists on JobStorageConnection, not on the connection interface, hence
            // the cast.
            using (var connection = (JobStorageConnection)JobStorage.Current.GetConnection())
            {
                return connection.GetSetCount(JobParameterHelper.GetFailedJobCabinetSetKey(cabinetId));
            }
        }

        public void DeleteFailedJobs(IEnumerable<string> failedJobsId)
        {
            foreach (var jobId in failedJobsId)
            {
                // Each id is handled on its own; the ids are not checked against the failed list
                // first.
                BackgroundJob.Delete(jobId);
            }
        }

        public void RequeueFailedJobs(IEnumerable<string> failedJobsId)
        {
            foreach (var jobId in failedJobsId)
            {
                BackgroundJob.Requeue(jobId);
            }
        }

        private static List<string> GetCabinetFailedJobIds(string cabinetId)
        {
            using (var connection = JobStorage.Current.GetConnection())
            {
                // The connection is disposed before the ids are paged, so the list is materialized
                // inside the using block.
                return connection.GetAllItemsFromSet(JobParameterHelper.GetFailedJobCabinetSetKey(cabinetId)).ToList();
            }
        }

        private static FailedJobsModel ToModel(string id, FailedJobDto job) => new FailedJobsModel
        {
            Id = id,
            Failed = job.FailedAt,
            JobName = JobParameterHelper.JobName(job.Job),
            ExceptionMessage = job.ExceptionMessage,
            ExceptionDetails = job.ExceptionDetails,
            CabinetId = JobParameterHelper.ObtainCabinetIdFromJob(job.Job),
            DocumentId = JobParameterHelper.ObtainDocumentIdFromJob(job.Job)
        };

        private static FailedJobsModel ToModel(string id, JobDetailsDto job)
        {
            // A null job leaves failedState null, and every failure field of the model stays null;
            // otherwise the first history entry named Failed supplies the time and exception data.
            var failedState = job?.History.FirstOrDefault(state => state.StateName == "Failed");
            return new FailedJobsModel
            {
                Id = id,
                Failed = failedState?.CreatedAt,
                JobName = JobParameterHelper.JobName(job?.Job),
                ExceptionMessage = failedState != null && failedState.Data.TryGetValue("ExceptionMessage", out var message) ? message : null,
                ExceptionDetails = failedState != null && failedState.Data.TryGetValue("ExceptionDetails", out var details) ? details : null,
                CabinetId = JobParameterHelper.ObtainCabinetIdFromJob(job?.Job),
                DocumentId = JobParameterHelper.ObtainDocumentIdFromJob(job?.Job)
            };
        }
    }
}
