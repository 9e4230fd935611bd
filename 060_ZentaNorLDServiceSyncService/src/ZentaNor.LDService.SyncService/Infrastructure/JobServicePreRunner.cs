/*
 * Runs three one-time startup steps in a fixed order: rebuilding the per-cabinet failed-job sets
 * from Hangfire's failed job list, re-enqueuing documents stored more than once, and opening raw
 * sync sessions for cabinets. Each step is gated by a setting read through the service settings
 * manager. Each step catches and logs its own exceptions, so a failure in one does not stop the
 * next. Steps clear their repopulate flag only after finishing without an exception, so a step
 * that throws runs again on the next start. Storage contexts come from the factory and are
 * disposed within each step.
 */
using EnsureThat;
using Hangfire;
using Hangfire.Common;
using Hangfire.Storage;
using Hangfire.Storage.Monitoring;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Jobs;
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using IServiceSettingsManager = ZentaNor.LDService.Persistence.IServiceSettingsManager;

namespace ZentaNor.LDService.SyncService.Infrastructure
{
    public class JobServicePreRunner : IJobServicePreRunner
    {
        private readonly IServiceSettingsManager serviceSettingsManager;

        private readonly IBackgroundJobClient backgroundJobClient;

        private readonly IStorageContextFactory contextFactory;

        private readonly ILogger logger;

        public JobServicePreRunner(
            [NotNull] IServiceSettingsManager serviceSettingsManager,
            [NotNull] IBackgroundJobClient backgroundJobClient,
            [NotNull] IStorageContextFactory contextFactory,
            [NotNull] ILoggerProvider loggerProvider)
        {
            // Each dependency throws on null; the logger kept is the provider's SyncService
            // logger, not the provider itself.
            this.serviceSettingsManager = Ensure.Any.IsNotNull(serviceSettingsManager, nameof(serviceSettingsManager));
            this.backgroundJobClient = Ensure.Any.IsNotNull(backgroundJobClient, nameof(backgroundJobClient));
            this.contextFactory = Ensure.Any.IsNotNull(contextFactory, nameof(contextFactory));
            logger = Ensure.Any.IsNotNull(loggerProvider, nameof(loggerProvider)).SyncService;
        }

        /// <inheritdoc />
        public void Execute()
        {
            PopulateFailedJobsTracker();
            CheckForDocumentDuplicates();
            PopulateCabinetsForRawSync();
        }

        private void PopulateCabinetsForRawSync()
        {
            // Skips only when the flag reads false; with a non-boolean-true negation, any other
            // value lets the step run.
            if (!serviceSettingsManager.GetShouldRepopulateCabinetsForRawSyncOnStart() == true)
            {
                return;
            }

            logger.Debug("Populate cabinets for raw synchronization started.");

            try
            {
                // RawSyncStatus is eagerly loaded so OpenSyncSessionIfNeeded sees it on every
                // cabinet; cabinets being deleted are left out.
                using (var ctx = contextFactory.GetStorageContext())
                {
                    var cabinets = ctx.Cabinets
                                      .Include(c => c.RawSyncStatus)
                                      .Where(c => !c.IsDeleting)
                                      .ToList();

                    foreach (var cabinet in cabinets)
                    {
                        SynchronizeRawCabinetJob.OpenSyncSessionIfNeeded(ctx, cabinet, logger);
                    }
                }

                // Reached only if every cabinet was processed without an exception, so a partial
                // run is retried next start.
                serviceSettingsManager.SetShouldRepopulateCabinetsForRawSyncOnStart(false);

                logger.Debug("Populate cabinets for raw synchronization finished.");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error occurred while populating cabinets for raw synchronization.");
            }
        }

        private void CheckForDocumentDuplicates()
        {
            // Runs only when both the stored checker setting is not false and the environment
            // switch CheckAndDeleteDuplicates is on.
            if (!serviceSettingsManager.GetDocumentDuplicatesCheckerEnabled() == true
                || !EnvironmentHelper.CheckAndDeleteDuplicates)
            {
                return;
            }

            logger.Debug("Document duplicates checker started.");

            try
            {
                var hasErrors = false;

                List<IGrouping<string, DocumentEntry>> groups;
                using (var ctx = contextFactory.GetStorageContext())
                {
                    // A duplicate is any DocumentId with more than one row, across any cabinets or
                    // envelopes; only the four fields needed to enqueue a job are projected,
                    // untracked, and the context is closed before enqueuing.
                    groups = ctx.Documents
                                .AsNoTracking()
                                .Select(d => new DocumentEntry
                                {
                                    DocumentId = d.DocumentId,
                                    CabinetId = d.CabinetId,
                                    EnvelopeId = d.EnvelopeId,
                                    ModificationNumber = d.ModificationNumber
                                })
                                .GroupBy(d => d.DocumentId)
                                .Where(g => g.Count() > 1)
                                .ToList();
                }

                foreach (var documentsGroup in groups)
                {
                    // The row with the lowest ModificationNumber is re-synced; for rows with
                    // numbers 3 and 7, the job gets the values of the row with 3.
                    var document = documentsGroup.OrderBy(d => d.ModificationNumber).First();

                    var jobId = backgroundJobClient.Enqueue<SynchronizeDocumentJob>(
                        job => job.Execute(
                            document.DocumentId,
                            document.CabinetId,
                            document.EnvelopeId,
                            document.ModificationNumber,
                            JobCancellationToken.Null));

                    // An empty or whitespace job id is treated as a failed enqueue and marks the
                    // whole run as having errors.
                    if (string.IsNullOrWhiteSpace(jobId))
                    {
                        hasErrors = true;
                        logger.Log(document.CabinetId,
                                   document.DocumentId,
                                   LogLevel.Warn,
                                   "Document has duplicates. Failed to enqueue document for re-sync.");
                    }
                    else
                    {
                        logger.Log(document.CabinetId,
                                   document.DocumentId,
                                   LogLevel.Info,
                                   $"Document has duplicates. Enqueue synchronize document job {jobId}.");
                    }
                }

                // hasErrors is written back through the duplicates checker setting: with no failed
                // enqueue it stores false, otherwise true.
                serviceSettingsManager.SetDocumentDuplicatesChecker(hasErrors);
                
                logger.Debug("Document duplicates checker finished.");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error occurred while checking duplicates.");
            }
        }

        /// <summary>
        /// Projection target for the duplicates query; private because only
        /// CheckForDocumentDuplicates uses it.
        /// </summary>
        private class DocumentEntry
        {
            public string DocumentId { get; set; }

            public string CabinetId { get; set; }

            public string EnvelopeId { get; set; }

            public long ModificationNumber { get; set; }
        }

        /// <summary>
        /// We would like to pre-populate FailedJobsTracker for jobs that were failed before the update of the SyncService.
        /// This will help to cleanup their content in case cabinet settings or proxy are changed.
        /// </summary>
        private void PopulateFailedJobsTracker()
        {
            // The guard sits inside the try, so an exception while reading the setting is logged
            // instead of propagating.
            try
            {
                if (!serviceSettingsManager.GetShouldRepopulateFailedJobsTrackerOnStart() == true)
                {
                    return;
                }

                logger.Debug("Reinitializing failed jobs tracker.");

                // Used as a row offset, not a page index: it grows by the number of rows returned.
                // With 1,200 failed jobs the reads start at 0, 500 and 1,000, and the last returns
                // 200 rows, which ends the loop.
                var pageNumber = 0; // current page: (pageNumber; pageSize)
                var pageSize = 500;

                var monitoring = JobStorage.Current.GetMonitoringApi();

                JobList<FailedJobDto> failedJobs;

                do
                {
                    failedJobs = monitoring.FailedJobs(pageNumber, pageSize);
                    // One write transaction per page, so pages already committed stay in storage
                    // if a later page throws.
                    using (var connection = JobStorage.Current.GetConnection())
                    using (var transaction = connection.CreateWriteTransaction())
                    {
                        // Entries without a job are skipped, since no cabinet id can be taken from
                        // them.
                        foreach (var failedJob in failedJobs.Where(dto => dto.Value.Job != null))
                        {
                            var job = failedJob.Value.Job;

                            // Job types listed in NotTrackingJobTypes are never added to a cabinet
                            // set.
                            if (CabinetFailedSyncJobsTrackerAttribute.NotTrackingJobTypes.Contains(job.Type))
                            {
                                continue;
                            }

                            var cabinetId = JobParameterHelper.ObtainCabinetIdFromJob(job);

                            if (!string.IsNullOrEmpty(cabinetId))
                            {
                                // The failed job id goes into a Hangfire set keyed by cabinet; set
                                // members are unique, so repeating the step does not duplicate
                                // entries.
                                transaction
                                    .AddToSet(JobParameterHelper.GetFailedJobCabinetSetKey(cabinetId),
                                              failedJob.Key);
                            }
                        }

                        transaction.Commit();
                    }

                    // When the total is an exact multiple of 500, one more read returns zero rows
                    // and ends the loop.
                    pageNumber += failedJobs.Count;
                }
                while (failedJobs.Count >= pageSize); 

                // Cleared only after all pages were committed without an exception.
                serviceSettingsManager.SetShouldRepopulateFailedJobsTrackerOnStart(false);

                logger.Debug("Finished initialization of failed jobs tracker.");
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error occurred while reinitializing failed jobs tracker.");
            }
        }
    }
}
