/*
 * Prunes Hangfire's failed-job list one page per run, then chains another run until the list is
 * exhausted. Each run reads a saved start index, fetches that page through the monitoring API and
 * loads every cabinet once. It then passes the page through six filters in a fixed order. Each
 * filter deletes or requeues some jobs and returns those still failed, which feed the next filter.
 * Deleted and requeued jobs leave the failed list, so the next page starts after only this page's
 * survivors, and a short page resets the saved index to zero and ends the chain.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using Hangfire;
using Hangfire.Storage;
using Hangfire.Storage.Monitoring;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Exceptions;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Properties;
using Document = ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Document;
using JobParameterHelper = ZentaNor.LDService.SyncService.JobFilters.JobParameterHelper;

namespace ZentaNor.LDService.SyncService.Jobs.Maintenance
{
    /// <summary>
    /// Cleans up failed jobs: removes unknown, obsolete and duplicate failed jobs and requeues those failed due to invalid credentials.
    /// </summary>
    [DisableConcurrentResourceExecution("CleanupFailedJobs", 1, OnDistributedLockTimeout = DistributedLockTimeoutAction.Delete)]
    [DeleteOnFail]
    internal sealed class CleanupFailedJobs : BaseServiceJob
    {
        /// <summary>
        /// Full type names, as Type.ToString() yields them, compared with
        /// FailedJobDto.ExceptionType; failures of these types are candidates for requeueing rather
        /// than deletion, and DeleteDuplicates keeps a survivor for them separately from other
        /// failures.
        /// </summary>
        private static readonly string[] requeueExceptionTypes =
        {
            typeof(AuthenticationException).ToString(),
            typeof(DetachedCabinetException).ToString()
        };
        /// <summary>
        /// Used as a Skip count, so the first element of a sorted group is kept and only the rest
        /// are deleted.
        /// </summary>
        private const int FirstElementIndex = 1;
        /// <summary>
        /// Parameter names looked up in job method signatures to find the argument positions of the
        /// modification and version numbers.
        /// </summary>
        private const string ModificationNumberProperty = "modificationNumber";
        private const string VersionNumberProperty = "versionNumber";

        /// <summary>
        /// Used only to check the content file on disk when deciding whether a failed download is
        /// obsolete.
        /// </summary>
        private readonly IFileSystem fileSystem;

        /// <summary>
        /// Initializes a new instance of the <see cref="CleanupFailedJobs"/> class.
        /// </summary>
        /// <param name="contextFactory">The context factory.</param>
        /// <param name="backgroundJobClient">The background job client.</param>
        /// <param name="fileSystem">The file system.</param>
        /// <param name="loggerProvider">The logger provider.</param>
        public CleanupFailedJobs(
            [NotNull] IStorageContextFactory contextFactory,
            [NotNull] IBackgroundJobClient backgroundJobClient,
            [NotNull] IFileSystem fileSystem,
            [NotNull] ILoggerProvider loggerProvider)
            : base(contextFactory, backgroundJobClient, loggerProvider)
        {
            EnsureThat.EnsureArg.IsNotNull(fileSystem);
            this.fileSystem = fileSystem;
        }

        /// <summary>
        /// Count is the page size and is passed unchanged to the chained run. Each filter sits in
        /// its own try block: when one throws, the exception is logged and failedJobs keeps the
        /// list from before that filter, so later filters still run. A cancellation thrown inside a
        /// filter is caught the same way, and the check after that block then ends the run.
        /// </summary>
        [Queue("synchronization")]
        [DisplayNameResource("CleanupFailedJobs")]
        public void Execute(int count, IJobCancellationToken cancellationToken)
        {
            Logger.Debug(Resource.JobStartedLogMessage, Resource.CleanupFailedJobs);
            IMonitoringApi monitoringApi = JobStorage.Current.GetMonitoringApi();
            int startIndex = GetStartIndex();
            JobList<FailedJobDto> failedJobs = monitoringApi.FailedJobs(startIndex, count);
            IReadOnlyCollection<Cabinet> cabinets = GetCabinets();
            // A page shorter than count means no more failed jobs follow; with count 50 and 37
            // returned, this run is the last in the chain.
            bool isLastPage = failedJobs.Count() < count;

            if (failedJobs.Any())
            {
                // Drops entries the monitoring API lists that are no longer in the failed state,
                // so no filter acts on them.
                failedJobs = new JobList<FailedJobDto>(failedJobs.Where(job => job.Value.InFailedState));
                cancellationToken.ThrowIfCancellationRequested();

                try
                {
                    // Must run first, because every later filter reads the Job's method or
                    // arguments and would fail on entries without one.
                    failedJobs = DeleteUnknownJobs(failedJobs, cancellationToken);
                }
                catch (Exception e)
                {
                    Logger.Debug(e, Resource.CanNotDeleteFailedJobsWithType, nameof(DeleteUnknownJobs));
                }

                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    // Runs before the requeue filter, which looks up each job's cabinet with
                    // Single and would throw for jobs whose cabinet no longer exists.
                    failedJobs = CleanupCabinetRelatedFailedSyncJobs(failedJobs, cabinets, cancellationToken);
                }
                catch (Exception e)
                {
                    Logger.Debug(e, Resource.CanNotDeleteFailedJobsWithType, nameof(CleanupCabinetRelatedFailedSyncJobs));
                }

                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    failedJobs = DeleteDuplicates(failedJobs, cancellationToken);
                }
                catch (Exception e)
                {
                    Logger.Debug(e, Resource.CanNotDeleteFailedJobsWithType, nameof(DeleteDuplicates));
                }

                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    failedJobs = RequeueCabinetRelatedSyncJobsFailedDueToInvalidCredentials(failedJobs, cabinets, cancellationToken);
                }
                catch (Exception e)
                {
                    Logger.Debug(e, Resource.CanNotDeleteFailedJobsWithType, nameof(RequeueCabinetRelatedSyncJobsFailedDueToInvalidCredentials));
                }

                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    failedJobs = CleanupFailedDocumentJobs(failedJobs, cancellationToken);
                }
                catch (Exception e)
                {
                    Logger.Debug(e, Resource.CanNotDeleteFailedJobsWithType, nameof(SynchronizeDocumentJob));
                }

                cancellationToken.ThrowIfCancellationRequested();
                try
                {
                    failedJobs = CleanupFailedDownloadContentJobs(failedJobs, cancellationToken);
                }
                catch (Exception e)
                {
                    Logger.Debug(e, Resource.CanNotDeleteFailedJobsWithType, nameof(DownloadVersionContentJob));
                }
            }

            if (isLastPage)
            {
                UpdateStartIndex(0);
                Logger.Debug(Resource.JobFinishedLogMessage, Resource.CleanupFailedJobs);
                return;
            }

            // Only survivors still occupy this page's positions in the failed list: start 100, 50
            // fetched and 20 removed gives 130 as the next start.
            int nextStartIndex = startIndex + failedJobs.Count;
            UpdateStartIndex(nextStartIndex);
            // Chains the next page as a new background job with the same page size rather than
            // looping in this run.
            EnqueueJob<CleanupFailedJobs>(job => job.Execute(count, JobCancellationToken.Null));
        }

        /// <summary>
        /// Deletes entries whose Job is null and returns the rest; the key sequence is enumerated
        /// lazily inside DeleteFailedJobs.
        /// </summary>
        private JobList<FailedJobDto> DeleteUnknownJobs(
            JobList<FailedJobDto> failedJobs,
            IJobCancellationToken cancellationToken)
        {
            IEnumerable<string> invalidJobs = failedJobs
                .Where(j => j.Value.Job == null)
                .Select(j => j.Key);
            DeleteFailedJobs(invalidJobs, cancellationToken);
            return new JobList<FailedJobDto>(failedJobs.Where(j => j.Value.Job != null));
        }

        /// <summary>
        /// Groups jobs the comparer treats as equal and, within each group, keeps the newest
        /// failure among those with a requeue exception type and the newest among the others,
        /// deleting the rest. GroupBy keeps the descending FailedAt order inside each group, so
        /// First is the newest. Example: equal jobs failing at t3 &gt; t2 &gt; t1, only t2 with
        /// AuthenticationException, keeps t2 and t3 and deletes t1.
        /// </summary>
        private JobList<FailedJobDto> DeleteDuplicates(
            JobList<FailedJobDto> failedJobs,
            IJobCancellationToken cancellationToken)
        {
            FailedJobsComparer failedJobsComparer = new FailedJobsComparer();
            List<KeyValuePair<string, FailedJobDto>> items = new List<KeyValuePair<string, FailedJobDto>>();
            foreach (IGrouping<FailedJobDto, KeyValuePair<string, FailedJobDto>> sameFailedJobs in failedJobs.OrderByDescending(j => j.Value.FailedAt).GroupBy(j => j.Value, failedJobsComparer))
            {
                List<KeyValuePair<string, FailedJobDto>> jobsToRequeue = sameFailedJobs
                    .Where(j => requeueExceptionTypes.Contains(j.Value.ExceptionType))
                    .ToList();
                if (jobsToRequeue.Any())
                {
                    items.Add(DeleteFailed(jobsToRequeue, cancellationToken));
                }

                List<KeyValuePair<string, FailedJobDto>> otherJobs = sameFailedJobs.Except(jobsToRequeue).ToList();
                if (otherJobs.Any())
                {
                    items.Add(DeleteFailed(otherJobs, cancellationToken));
                }
            }

            // Deletes all but the first job and returns the first; callers pass only non-empty
            // lists, since First throws on an empty one.
            KeyValuePair<string, FailedJobDto> DeleteFailed(IList<KeyValuePair<string, FailedJobDto>> jobs, IJobCancellationToken cancellation)
            {
                if (jobs.Count > 1)
                {
                    DeleteFailedJobs(jobs.Select(j => j.Key).Skip(FirstElementIndex), cancellation);
                }

                return jobs.First();
            }

            return new JobList<FailedJobDto>(items);
        }

        /// <summary>
        /// Deletes jobs whose CabinetId argument names no stored cabinet and keeps jobs whose
        /// method has no CabinetId parameter. The argument must be a string; any other type throws
        /// and aborts the whole filter.
        /// </summary>
        private JobList<FailedJobDto> CleanupCabinetRelatedFailedSyncJobs(
            JobList<FailedJobDto> failedJobs,
            IReadOnlyCollection<Cabinet> cabinets,
            IJobCancellationToken cancellationToken)
        {
            List<KeyValuePair<string, FailedJobDto>> items = new List<KeyValuePair<string, FailedJobDto>>();
            foreach (KeyValuePair<string, FailedJobDto> failedJob in failedJobs)
            {
                cancellationToken.ThrowIfCancellationRequested();
                int? cabinetIndex = GetCabinetIndex(failedJob.Value);
                if (cabinetIndex == null)
                {
                    items.Add(failedJob);
                    continue;
                }

                string cabinetId = (string)failedJob.Value.Job.Args[cabinetIndex.Value];
                if (cabinets.FirstOrDefault(c => c.Id == cabinetId) == null)
                {
                    DeleteFailedJob(failedJob.Key);
                }
                else
                {
                    items.Add(failedJob);
                }
            }

            return new JobList<FailedJobDto>(items);
        }

        /// <summary>
        /// Requeues a failure of a requeue exception type when its cabinet is not removed and holds
        /// a valid refresh token. Failures of other types are kept, while failures of requeue types
        /// are left out of the result whether requeued or not, so no later filter sees them. Jobs
        /// without a CabinetId parameter pass through unchanged.
        /// </summary>
        private JobList<FailedJobDto> RequeueCabinetRelatedSyncJobsFailedDueToInvalidCredentials(
            JobList<FailedJobDto> failedJobs,
            IReadOnlyCollection<Cabinet> cabinets,
            IJobCancellationToken cancellationToken)
        {
            List<KeyValuePair<string, FailedJobDto>> items = new List<KeyValuePair<string, FailedJobDto>>();
            foreach (KeyValuePair<string, FailedJobDto> failedJob in failedJobs)
            {
                cancellationToken.ThrowIfCancellationRequested();
                int? cabinetIndex = GetCabinetIndex(failedJob.Value);
                if (cabinetIndex == null)
                {
                    items.Add(failedJob);
                    continue;
                }

                string cabinetId = (string)failedJob.Value.Job.Args[cabinetIndex.Value];
                Cabinet cabinet = cabinets.Single(c => c.Id == cabinetId);

                bool isRequeuedException = requeueExceptionTypes.Contains(failedJob.Value.ExceptionType);
                if (!cabinet.IsRemoved && cabinet.Credentials.HasValidRefreshToken && isRequeuedException)
                {
                    RequeueFailedJob(failedJob.Key);
                }
                else if (!isRequeuedException)
                {
                    items.Add(failedJob);
                }
            }

            return new JobList<FailedJobDto>(items);
        }

        /// <summary>
        /// Removes failed document syncs made obsolete by a stored modification at least as new.
        /// Argument positions come from the first such job's method and are applied to all of them;
        /// if any of the three parameters is missing, the list is returned unchanged. Documents are
        /// queried once per cabinet, limited to the failed document ids.
        /// </summary>
        private JobList<FailedJobDto> CleanupFailedDocumentJobs(JobList<FailedJobDto> failedJobs, IJobCancellationToken cancellationToken)
        {
            List<KeyValuePair<string, FailedJobDto>> synchronizeDocumentJobs = failedJobs
                .Where(j => j.Value.Job?.Type == typeof(SynchronizeDocumentJob))
                .ToList();
            if (!synchronizeDocumentJobs.Any())
            {
                return failedJobs;
            }

            ParameterInfo[] parameters = GetJobParameters(synchronizeDocumentJobs.First().Value);
            int? cabinetIdIndex = JobParameterHelper.GetIndexOfParameter("CabinetId", parameters);
            int? documentIdIndex = JobParameterHelper.GetIndexOfParameter("DocumentId", parameters);
            int? modificationNumberIndex = JobParameterHelper.GetIndexOfParameter(ModificationNumberProperty, parameters);
            if (cabinetIdIndex == null || documentIdIndex == null || modificationNumberIndex == null)
            {
                return failedJobs;
            }

            List<KeyValuePair<string, FailedJobDto>> items = new List<KeyValuePair<string, FailedJobDto>>(
                failedJobs.Where(j => j.Value.Job?.Type != typeof(SynchronizeDocumentJob)));
            foreach (IGrouping<string, KeyValuePair<string, FailedJobDto>> cabinetJobs in synchronizeDocumentJobs.GroupBy(c => (string)c.Value.Job.Args[cabinetIdIndex.Value]))
            {
                cancellationToken.ThrowIfCancellationRequested();
                List<string> failedDocumentIds = cabinetJobs.Select(c => (string)c.Value.Job.Args[documentIdIndex.Value]).ToList();
                List<Document> documents;
                using (var ldServiceStorageDbContext = StorageContextFactory.GetStorageContext())
                {
                    documents = ldServiceStorageDbContext.Documents
                        .Where(c => c.CabinetId == cabinetJobs.Key && failedDocumentIds.Contains(c.DocumentId))
                        .ToList();
                }

                // Sorting by modification number descending before grouping puts each document's
                // newest failed sync first in its group; the arguments must be boxed long values
                // for the casts to succeed.
                foreach (IGrouping<string, KeyValuePair<string, FailedJobDto>> documentJobs in cabinetJobs
                             .OrderByDescending(d => (long)d.Value.Job.Args[modificationNumberIndex.Value])
                             .GroupBy(d => (string)d.Value.Job.Args[documentIdIndex.Value]))
                {
                    try
                    {
                        long modificationNumber = (long)documentJobs.First().Value.Job.Args[modificationNumberIndex.Value];
                        Document document = documents.SingleOrDefault(d => d.DocumentId == documentJobs.Key);

                        // Example: failed syncs for one document at modification numbers 7, 5 and
                        // 3. A stored number of 7 or more deletes all three; a stored 6, or no
                        // stored document, keeps 7 and deletes 5 and 3.
                        if (document != null && document.ModificationNumber >= modificationNumber)
                        {
                            DeleteFailedJobs(documentJobs.Select(c => c.Key), cancellationToken);
                        }
                        else
                        {
                            DeleteFailedJobs(documentJobs.Select(c => c.Key).Skip(FirstElementIndex), cancellationToken);
                            items.Add(documentJobs.First());
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure here affects only this document, but its jobs are not added to
                        // items, so they drop out of this run's list even where none were deleted.
                        Logger.Trace(ex, Resource.CanNotDeleteFailedJobForSynchronizeDocumentJob, documentJobs.Key);
                    }
                }
            }


            return new JobList<FailedJobDto>(items);
        }

        /// <summary>
        /// Deletes failed content downloads whose version file was written after the failure and
        /// still matches its database record, keeping the rest. One storage context is opened per
        /// job, and the version number argument must be a boxed int.
        /// </summary>
        private JobList<FailedJobDto> CleanupFailedDownloadContentJobs(JobList<FailedJobDto> failedJobs, IJobCancellationToken cancellationToken)
        {
            List<KeyValuePair<string, FailedJobDto>> downloadContentJobs = failedJobs
                .Where(j => j.Value.Job?.Type == typeof(DownloadVersionContentJob))
                .ToList();
            if (!downloadContentJobs.Any())
            {
                return failedJobs;
            }

            ParameterInfo[] parameters = GetJobParameters(downloadContentJobs.First().Value);
            int? cabinetIdIndex = JobParameterHelper.GetIndexOfParameter("CabinetId", parameters);
            int? documentIdIndex = JobParameterHelper.GetIndexOfParameter("DocumentId", parameters);
            int? versionNumberIndex = JobParameterHelper.GetIndexOfParameter(VersionNumberProperty, parameters);
            if (cabinetIdIndex == null || documentIdIndex == null || versionNumberIndex == null)
            {
                return failedJobs;
            }

            List<KeyValuePair<string, FailedJobDto>> items = new List<KeyValuePair<string, FailedJobDto>>(
                failedJobs.Where(j => j.Value.Job?.Type != typeof(DownloadVersionContentJob)));
            foreach (KeyValuePair<string, FailedJobDto> downloadContentJob in downloadContentJobs)
            {
                cancellationToken.ThrowIfCancellationRequested();
                string cabinetId = (string)downloadContentJob.Value.Job.Args[cabinetIdIndex.Value];
                string documentId = (string)downloadContentJob.Value.Job.Args[documentIdIndex.Value];
                int versionNumber = (int)downloadContentJob.Value.Job.Args[versionNumberIndex.Value];

                DocumentVersion documentVersion;
                using (var ldServiceStorageDbContext = StorageContextFactory.GetStorageContext())
                {

                    documentVersion = ldServiceStorageDbContext.DocumentVersions
                        .FirstOrDefault(v => v.VersionNumber == versionNumber && v.Document.DocumentId == documentId &&
                                             v.Document.CabinetId == cabinetId);
                }

                if (CanDeleteFailedDownloadContentJob(documentVersion, downloadContentJob.Value))
                {
                    DeleteFailedJob(downloadContentJob.Key);
                }
                else
                {
                    items.Add(downloadContentJob);
                }
            }

            return new JobList<FailedJobDto>(items);
        }

        /// <summary>
        /// Requires a stored version, a recorded failure time, a recorded write time more than one
        /// second after that failure, and an existing file whose write time on disk equals the
        /// recorded one. Example: failure at T, recorded write at T plus 5 seconds and the same
        /// time on disk, so the job is deleted; a recorded write at T plus half a second keeps it.
        /// </summary>
        private bool CanDeleteFailedDownloadContentJob(DocumentVersion documentVersion, FailedJobDto downloadContentJob)
        {
            if (documentVersion != null &&
                downloadContentJob.FailedAt.HasValue &&
                downloadContentJob.FailedAt.Value.AddSeconds(1) < documentVersion.FileLastWriteTimeUtc &&
                fileSystem.Exists(documentVersion.FilePath))
            {
                return documentVersion.FileLastWriteTimeUtc == fileSystem.GetLastWriteTimeUtc(documentVersion.FilePath);
            }

            return false;
        }

        /// <summary>
        /// Reads the parameter list of the job's target method through reflection; Job must not be
        /// null.
        /// </summary>
        private static ParameterInfo[] GetJobParameters(FailedJobDto failedJob)
        {
            return failedJob.Job.Method.GetParameters();
        }

        /// <summary>
        /// Position of the CabinetId parameter, or null when the method has none, in which case
        /// both cabinet filters leave the job alone.
        /// </summary>
        private static int? GetCabinetIndex(FailedJobDto failedJob)
        {
            ParameterInfo[] parameters = GetJobParameters(failedJob);
            return JobParameterHelper.GetIndexOfParameter("CabinetId", parameters);
        }

        /// <summary>
        /// Loads every cabinet with its Credentials eagerly, since the list is read after the
        /// context is disposed and is shared by both cabinet filters.
        /// </summary>
        private IReadOnlyCollection<Cabinet> GetCabinets()
        {
            using (var ldServiceStorageDbContext = StorageContextFactory.GetStorageContext())
            {
                return ldServiceStorageDbContext.Cabinets.Include(c => c.Credentials).ToList();
            }
        }

        /// <summary>
        /// The page start lives in the service statistics cache so that it carries over between
        /// chained runs.
        /// </summary>
        private int GetStartIndex()
        {
            using (var context = StorageContextFactory.GetStorageContext())
            {
                return ServiceStatisticsCache.GetValue<int>("CleanupFailedJobsIndex", context);
            }
        }

        private void UpdateStartIndex(int index)
        {
            using (var context = StorageContextFactory.GetStorageContext())
            {
                ServiceStatisticsCache.AddOrUpdateValue("CleanupFailedJobsIndex", index.ToString(), context);
            }
        }

        /// <summary>
        /// Checks cancellation before each deletion; jobs deleted before a cancellation stay
        /// deleted.
        /// </summary>
        private void DeleteFailedJobs(IEnumerable<string> keyList, IJobCancellationToken cancellationToken)
        {
            foreach (var key in keyList)
            {
                cancellationToken.ThrowIfCancellationRequested();
                DeleteFailedJob(key);
            }
        }

        /// <summary>
        /// Deleting moves the job out of Hangfire's failed list, which shifts the positions of
        /// later failed jobs.
        /// </summary>
        private void DeleteFailedJob(string key)
        {
            BackgroundJobClient.Delete(key);
            Logger.Trace(Resource.DeleteFailedJob, key);
        }

        /// <summary>
        /// Requeueing also takes the job out of the failed list, so it counts like a deletion when
        /// the next start index is computed.
        /// </summary>
        private void RequeueFailedJob(string key)
        {
            BackgroundJobClient.Requeue(key);
            Logger.Trace(Resource.RequeuedFailedJob, key);
        }
    }
}
