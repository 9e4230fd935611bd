/*
 * Strips stored content and then document metadata from a cabinet's documents whose versions fall
 * into flexstore locations that the cabinet's filter excludes, working in batches as Hangfire
 * jobs. The static Execute registers a daily recurring job for one cabinet and triggers it at
 * once. Each run of the instance Execute first clears file content and descriptive fields from
 * matching versions, and only moves on to wiping document metadata when no such versions remain. A
 * run that found a batch enqueues a follow-up run; the recurring job is removed once both phases
 * find nothing, the cabinet fails the sync check, or the filter has no flexstore location setting.
 * Each version or document is edited inside the distributed lock built from the concurrency
 * attribute of the download or synchronization job for that item.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using EnsureThat;
using Hangfire;
using Hangfire.Common;
using Hangfire.Storage;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Enums;
using ZentaNor.LDService.Common.Exceptions;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.Rest.Client.DTO;
using NLog;
using NLog.Fluent;
using Cabinet = ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Cabinet;

namespace ZentaNor.LDService.SyncService.Jobs
{
    /// <summary>
    /// Limits concurrent runs to one per resource key built from the Cabinet:{0} template with the
    /// job-name lock prefix.
    /// </summary>
    [DisableConcurrentResourceExecution(resource: "Cabinet:{0}", maxConcurrentRequests: 1, Prefix = DistributedLockPrefix.JobName)]
    sealed internal class DeleteFlexstoreVersionsContentJob : BaseServiceJob
    {
        private readonly IFileSystem fileSystem;
        private readonly IServiceSettingsManager serviceSettingsManager;
        private readonly ISynchronizationFilter synchronizationFilter;
        /// <summary>
        /// Opened once per job instance from the current Hangfire storage; used only by
        /// AcquiredDistributedLock to take the locks of other job types.
        /// </summary>
        private readonly IStorageConnection hangfireStorageConnection;

        /// <summary>
        /// Enqueues for execution a job to delete documents' versions contents and its metadata from documents in the given cabinet 
        /// which are in location configured for flexstore. Removes recurrent job to delete flexstore content when there is no setting for a location.
        /// </summary>
        /// <param name="cabinetId">A global cabinet identifier the documents belong to</param>
        /// <param name="batchSize">Size of batch for processing</param>
        /// <param name="logger"> An <see cref="ILogger"/> object. Mustn't be null</param>
        public static void Execute([NotNullOrWhiteSpace] string cabinetId, int batchSize, [NotNull] ILogger logger)
        {
            // Rejects a blank cabinet id and a batch size of zero or less before anything is
            // scheduled.
            Ensure.String.IsNotNullOrWhiteSpace(cabinetId, nameof(cabinetId));
            Ensure.Comparable.IsGt(batchSize, 0, nameof(batchSize));
            Ensure.That(logger, nameof(logger)).IsNotNull();
            string jobId = GetRecurringJobId(cabinetId);
            // AddOrUpdate with the same id replaces an existing registration, so repeated calls
            // keep a single daily job per cabinet; the daily schedule keeps retrying the work
            // until a run removes it.
            RecurringJob.AddOrUpdate<DeleteFlexstoreVersionsContentJob>(jobId, job => job.Execute(cabinetId, batchSize, JobCancellationToken.Null), Cron.Daily, queue: "synchronization");
            logger.Log(cabinetId: cabinetId, logLevel: NLog.LogLevel.Info, message: string.Format(Properties.Resource.DeletingExcludedFlexstoreVersionsContentForCabinet, cabinetId));
            // Runs the recurring job now instead of waiting for the first daily occurrence.
            RecurringJob.Trigger(jobId);
        }
        /// <summary>
        /// Enqueues for execution a job for each cabinet to delete documents' versions contents and its metadata from documents in the given cabinet 
        /// which are in location configured for flexstore. Removes recurrent job to delete flexstore content when there is no setting for a location.
        /// Use the global filter for all processes.
        /// </summary>
        /// <param name="storageContextFactory">An <see cref="IStorageContextFactory"/> object. Mustn't be null</param>
        /// <param name="logger"> An <see cref="ILogger"/> object. Mustn't be null</param>

        public static void EnqueueForCabinetsWithGlobalFiltering([NotNull] IStorageContextFactory storageContextFactory, [NotNull] ILogger logger)
        {
            Ensure.That(storageContextFactory, nameof(storageContextFactory)).IsNotNull();
            Ensure.That(logger, nameof(logger)).IsNotNull();

            List<Persistence.LdServiceStorageContext.Models.Cabinet> cabinets;
            using (LdServiceStorageDbContext dbContext = storageContextFactory.GetStorageContext())
            {
                // Cabinets are materialized before the context is disposed; the global-filter
                // check below runs in memory on this list.
                cabinets = dbContext.Cabinets.ToList();
            }

            foreach (Persistence.LdServiceStorageContext.Models.Cabinet cabinet in cabinets.Where(c => c.Settings.UseGlobalFilter))
            {
                // Every cabinet that uses the global filter gets a fixed batch size of 100.
                Execute(cabinet.Id, 100, logger);
            }
        }

        private static string GetRecurringJobId([NotNullOrWhiteSpace] string cabinetId)
        {
            // RemoveRecurrentTask relies on this id matching the one registered in the static
            // Execute, so both must go through this method.
            return string.Format(Properties.Resource.DeleteExcludedFlexstoreVersionsContentForCabinetDisplayName, cabinetId);
        }

        public DeleteFlexstoreVersionsContentJob(
            [NotNull] IStorageContextFactory contextFactory,
            [NotNull] IBackgroundJobClient backgroundJobClient,
            [NotNull] IFileSystem fileSystem,
            [NotNull] IServiceSettingsManager serviceSettingsManager,
            [NotNull] ISynchronizationFilter synchronizationFilter,
            [NotNull] ILoggerProvider loggerProvider)
            : base(contextFactory, backgroundJobClient, loggerProvider)
        {
            Ensure.That(fileSystem, nameof(fileSystem)).IsNotNull();
            Ensure.That(serviceSettingsManager, nameof(serviceSettingsManager)).IsNotNull();
            Ensure.That(synchronizationFilter, nameof(synchronizationFilter)).IsNotNull();

            this.fileSystem = fileSystem;
            this.serviceSettingsManager = serviceSettingsManager;
            this.synchronizationFilter = synchronizationFilter;
            // Taken from JobStorage.Current, so Hangfire storage must be configured before the job
            // is constructed.
            this.hangfireStorageConnection = JobStorage.Current.GetConnection();
        }

        [Queue("synchronization")]
        [DisplayNameResource(nameof(Properties.Resource.DeleteExcludedFlexstoreVersionsContentForCabinetDisplayName))]
        public void Execute([NotNullOrWhiteSpace] string cabinetId, int batchSize, IJobCancellationToken cancellationToken)
        {
            Ensure.String.IsNotNullOrWhiteSpace(cabinetId, nameof(cabinetId));
            Ensure.Comparable.IsGt(batchSize, 0);
            Logger.Log(cabinetId: cabinetId, logLevel: NLog.LogLevel.Debug, message: string.Format(Properties.Resource.DeletingExcludedFlexstoreVersionsContentForCabinet, cabinetId));
            FilterModel filter;
            using (LdServiceStorageDbContext dbContext = StorageContextFactory.GetStorageContext())
            {
                Cabinet cabinet = dbContext.Cabinets.Find(cabinetId);
                // A DetachedCabinetException from the check is swallowed, so a detached cabinet is
                // not unscheduled here and goes on to the filter check below.
                try
                {
                    // A cabinet that fails the base sync check loses its recurring job, so it
                    // stops firing daily.
                    if (!CanPerformSyncActionsWith(cabinet, cabinetId))
                    {
                        RemoveRecurrentTask(cabinetId);
                        return;
                    }
                }
                catch (DetachedCabinetException)
                {
                }
            }
            filter = GetFilterForCabinet(cabinetId, serviceSettingsManager);
            // With no flexstore location setting the exclusion expression matches nothing, so
            // there is no work and the schedule is dropped.
            if (filter.FlexStoreLocation == FlexStoreLocationOptions.None)
            {
                RemoveRecurrentTask(cabinetId);
                Logger.Log(cabinetId: cabinetId, logLevel: NLog.LogLevel.Info, message: string.Format(Properties.Resource.CanceledDeleteExcludedFlexstoreVersionsContentForCabinet, cabinetId));
                return;
            }

            // Versions are cleared first; the metadata phase runs only when this returns false,
            // meaning no version batch was found.
            bool hasIncomplete = ProcessVersionsToDeleteContent(cabinetId, filter, batchSize, cancellationToken);
            if (!hasIncomplete)
            {
                hasIncomplete = ProcessDocumentsToDeleteMetadata(cabinetId, filter, batchSize, cancellationToken);
            }
            // Both phases found nothing, so the cabinet is done and the daily job is removed.
            if (!hasIncomplete)
            {
                RemoveRecurrentTask(cabinetId);
                Logger.Log(cabinetId: cabinetId, logLevel: NLog.LogLevel.Info, message: string.Format(Properties.Resource.CompletedDeletingExcludedFlexstoreVersionsContentForCabinet, cabinetId));
                return;
            }

            // A batch was handled, so another run is queued at once to take the next batch; the
            // recurring job stays registered as a fallback.
            EnqueueJob<DeleteFlexstoreVersionsContentJob>(job => job.Execute(cabinetId, batchSize, JobCancellationToken.Null));
        }

        private bool ProcessVersionsToDeleteContent([NotNullOrWhiteSpace] string cabinetId, [NotNull] FilterModel filter, int batchSize, IJobCancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            using (LdServiceStorageDbContext dbContext = StorageContextFactory.GetStorageContext())
            {
                List<DocumentVersion> selectedVersions;
                // Starts from every version in the cabinet whose flexstore id is excluded by the
                // location filter.
                IQueryable<DocumentVersion> selectQuery = dbContext.DocumentVersions
                    .Where(version => version.Document.CabinetId == cabinetId)
                    .Where(VersionsExcludedByLocationFilter(filter));
                // Versions already cleared have all three fields null and drop out here, so each
                // batch moves past the previous one without paging.
                selectedVersions = selectQuery
                    .Where(version => (version.FilePath != null || version.Name != null || version.Description != null))
                    .Take(batchSize)
                    .ToList();
                if (!selectedVersions.Any())
                {
                    Logger.Log(cabinetId: cabinetId, logLevel: NLog.LogLevel.Trace, message: "No versions were selected from the database to delete content due to flexstore.");
                    return false;
                }

                foreach (DocumentVersion version in selectedVersions)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    // A blank label falls back to the number; for example a null VersionLabel with
                    // VersionNumber 3 gives "3".
                    string versionLabel = string.IsNullOrWhiteSpace(version.VersionLabel) ? version.VersionNumber.ToString() : version.VersionLabel;
                    string documentId = version.Document.DocumentId;
                    try
                    {
                        // Holds the lock a DownloadVersionContentJob for this same version would
                        // take, so a download of this version does not run while its content is
                        // removed.
                        using (AcquiredDistributedLock<DownloadVersionContentJob>(job =>
                            job.Execute(documentId, version.VersionNumber, cabinetId, versionLabel, JobCancellationToken.Null)))
                        {
                            // The result only decides the log message; the database fields are
                            // cleared whether or not a file was deleted.
                            if (DeleteFileSafe(version.FilePath, version.Document, fileSystem))
                            {
                                Logger.Log(cabinetId: cabinetId, objectId: documentId, logLevel: NLog.LogLevel.Info, message: string.Format(Properties.Resource.VersionContentHasBeenRemovedFromDatabaseDueToFlexstore, versionLabel));
                            }
                            version.FilePath = null;
                            version.FileSize = default(long);
                            // DateTime.MinValue together with a zero size and null path marks the
                            // version as having no stored content.
                            version.FileLastWriteTimeUtc = DateTime.MinValue;
                            version.Name = null;
                            version.Description = null;
                            // Saving per version keeps the versions already cleared even if a
                            // later one in the batch throws.
                            dbContext.SaveChanges();
                        }
                    }
                    catch (Exception exception)
                    {
                        // Failures, including failing to take the lock, are logged at Trace and
                        // the loop goes on to the next version.
                        Logger.Log(cabinetId: cabinetId, objectId: documentId, logLevel: NLog.LogLevel.Trace, exception: exception, message: string.Format(Properties.Resource.FailedToDeleteVersionContentFromDatabaseDueToFlexstore, versionLabel));
                    }
                }
            }
            // True whenever a batch was selected, regardless of how many of its versions failed,
            // which makes the caller enqueue another run.
            return true;
        }

        private bool ProcessDocumentsToDeleteMetadata([NotNullOrWhiteSpace] string cabinetId, [NotNull] FilterModel filter, int batchSize, IJobCancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            List<long> documentIds;
            // Both expressions are built once from the filter and reused inside the per-document
            // version subqueries below.
            Expression<Func<DocumentVersion, bool>> includedByContent = VersionsIncludedByContentFilter(filter);
            Expression<Func<DocumentVersion, bool>> excludedByLocation = VersionsExcludedByLocationFilter(filter);
            using (LdServiceStorageDbContext dbContext = StorageContextFactory.GetStorageContext())
            {
                // Picks documents that still have a Name and whose content-included versions all
                // lie in excluded locations; the last clause drops documents with no
                // content-included version unless all their versions are excluded. Example:
                // versions A (content-included, location-excluded) and B (not included, not
                // excluded) qualify through A; B alone does not.
                IQueryable<Document> selectQuery = dbContext.Documents
                    .Where(d => d.CabinetId == cabinetId)
                    .Where(d => d.Name != null)
                    .Where(d => d.Versions.AsQueryable().Where(includedByContent)
                                .All(excludedByLocation))
                    .Where(d => d.Versions.AsQueryable().Any(includedByContent) || d.Versions.AsQueryable().All(excludedByLocation));
                // Only primary keys are kept, and the context is disposed; each document is
                // reloaded below in its own context.
                documentIds = selectQuery
                    .Take(batchSize)
                    .Select(document => document.Id)
                    .ToList();
            }
            if (!documentIds.Any())
            {
                Logger.Log(cabinetId: cabinetId, logLevel: NLog.LogLevel.Trace, message: "No documents were selected from the database to delete metadata due to flexstore.");
                return false;
            }
            foreach (long docId in documentIds)
            {
                cancellationToken.ThrowIfCancellationRequested();
                using (LdServiceStorageDbContext dbContext = StorageContextFactory.GetStorageContext())
                {
                    // Reloaded by primary key; a document deleted since selection is logged at
                    // Trace and skipped.
                    Document document = dbContext.Documents.Include(d => d.EmailProfile).FirstOrDefault(d => d.Id == docId);
                    if (document == null)
                    {
                        Logger.Log(cabinetId: cabinetId, logLevel: NLog.LogLevel.Trace, message: $"Document (PK={docId}) selected to delete metadata due to flexstore is not found in the database.");
                        continue;
                    }
                    try
                    {
                        // Takes the locks that SynchronizeDocumentJob and
                        // SynchronizeAttachmentsJob would take for this document; both are
                        // released when the block is left, including through continue.
                        using (AcquiredDistributedLock<SynchronizeDocumentJob>(job =>
                            job.Execute(document.DocumentId, document.CabinetId, document.EnvelopeId, document.ModificationNumber, JobCancellationToken.Null)))
                        using (AcquiredDistributedLock<SynchronizeAttachmentsJob>(job =>
                            job.Execute(document.DocumentId, document.CabinetId, JobCancellationToken.Null)))
                        {
                            // Rebuilds the version information from the database rows so the
                            // synchronization filter can decide on the versions stored now.
                            List<NdVersionInformation> versionsInDb = document.Versions
                                .Select(v => new NdVersionInformation { FlexStoreId = v.FlexStoreId, Extension = v.Extension, IsOfficial = v.IsOfficial })
                                .ToList();
                            // A second check through ISynchronizationFilter: when it allows
                            // metadata to be kept, the document is left unchanged and its Name
                            // stays set.
                            if (synchronizationFilter.CanStoreMetadata(filter, versionsInDb))
                            {
                                Logger.Log(cabinetId: cabinetId, objectId: document.DocumentId, logLevel: NLog.LogLevel.Trace, message: $"Document is selected to delete metadata due to flexstore but metadata can be stored based on database versions.");
                                continue;
                            }
                            // Clearing Name takes the document out of the Name != null selection,
                            // so later batches move on.
                            DeleteDocumentMetadata(document, dbContext);
                            dbContext.SaveChanges();
                        }
                        Logger.Log(cabinetId: cabinetId, objectId: document.DocumentId, logLevel: NLog.LogLevel.Info, message: Properties.Resource.DocumentMetadataRemovedFromDatabaseDueToFlexstore);
                        continue;
                    }
                    catch (Exception exception)
                    {
                        // Any failure for one document is logged at Trace and the loop continues
                        // with the next id.
                        Logger.Log(cabinetId: cabinetId, objectId: document.DocumentId, logLevel: NLog.LogLevel.Trace, exception: exception, message: "Filed to process delete document metadata due to flexstore.");
                        continue;
                    }
                }
            }
            // True whenever a batch of ids was selected, so the caller enqueues another run.
            return true;
        }

        private static Expression<Func<Persistence.LdServiceStorageContext.Models.DocumentVersion, bool>> VersionsIncludedByContentFilter(FilterModel filter)
        {
            // When neither document nor email content is included, every version counts as
            // included.
            if (!filter.IncludeDocumentContent && !filter.IncludeEmailContent)
            {
                return version => true;
            }
            // Copied to a local so the expressions below capture this collection instead of
            // reading the static member.
            var emailExtensions = SynchronizationFilter.EmailExtensions;

            // With both kinds included, the versioning pair decides the rule; any pairing other
            // than the four handled below throws NotSupportedException.
            if (filter.IncludeDocumentContent && filter.IncludeEmailContent)
            {
                if (filter.DocumentVersioning == Versioning.All && filter.EmailVersioning == Versioning.All)
                {
                    return version => true;
                }
                if (filter.DocumentVersioning == Versioning.CurrentOnly && filter.EmailVersioning == Versioning.CurrentOnly)
                {
                    return version => version.IsOfficial;
                }
                if (filter.DocumentVersioning == Versioning.CurrentOnly && filter.EmailVersioning == Versioning.All)
                {
                    // Example: a non-official version with an email extension is included, while a
                    // non-official version with another extension is not.
                    return version => version.IsOfficial || emailExtensions.Contains(version.Extension);
                }
                if (filter.DocumentVersioning == Versioning.All && filter.EmailVersioning == Versioning.CurrentOnly)
                {
                    // Non-email versions are included at every version, email versions only when
                    // official.
                    return version => version.IsOfficial || !emailExtensions.Contains(version.Extension);
                }
                else throw new NotSupportedException();
            }
            // Only document content: email-extension versions never count, and CurrentOnly also
            // requires the official version.
            if (filter.IncludeDocumentContent && !filter.IncludeEmailContent)
            {
                if (filter.DocumentVersioning == Versioning.All)
                {
                    return version => !emailExtensions.Contains(version.Extension);
                }
                return version => version.IsOfficial && !emailExtensions.Contains(version.Extension);
            }
            // Only email content: only email-extension versions count, and CurrentOnly also
            // requires the official version.
            if (!filter.IncludeDocumentContent && filter.IncludeEmailContent)
            {
                if (filter.EmailVersioning == Versioning.All)
                {
                    return version => emailExtensions.Contains(version.Extension);
                }
                return version => version.IsOfficial && emailExtensions.Contains(version.Extension);
            }
            throw new NotSupportedException();
        }

        private static Expression<Func<Persistence.LdServiceStorageContext.Models.DocumentVersion, bool>> VersionsExcludedByLocationFilter(FilterModel filter)
        {
            // No location setting means no version is treated as excluded.
            if (filter.FlexStoreLocation == FlexStoreLocationOptions.None)
            {
                return version => false;
            }
            if (filter.FlexStoreLocation == FlexStoreLocationOptions.Exclude)
            {
                if (filter.ExcludeFlexStoreType == FlexStoreOptions.All)
                {
                    // Excluding all flexstores marks any version with a non-empty flexstore id as
                    // excluded.
                    return version => version.FlexStoreId != null && version.FlexStoreId != "";
                }
                else
                {
                    var excludedCustomFlexStores = filter.ExcludeCustomFlexStores;
                    // Only versions whose flexstore id is in the custom exclusion list are
                    // excluded.
                    return version => excludedCustomFlexStores.Contains(version.FlexStoreId);
                }
            }
            if (filter.FlexStoreLocation == FlexStoreLocationOptions.Include)
            {
                if (filter.IncludeFlexStoreType == FlexStoreOptions.All)
                {
                    // Including all flexstores means only versions outside any flexstore, with a
                    // null or empty id, are excluded.
                    return version => version.FlexStoreId == null || version.FlexStoreId == "";
                }
                else
                {
                    var includeCustomFlexStores = filter.IncludeCustomFlexStores;
                    // Versions whose flexstore id is not in the custom inclusion list are
                    // excluded.
                    return version => !includeCustomFlexStores.Contains(version.FlexStoreId);
                }
            }
            // Any other FlexStoreLocation value throws NotSupportedException.
            throw new NotSupportedException();
        }

        private void DeleteDocumentMetadata([NotNull] Document document, [NotNull] LdServiceStorageDbContext dbContext)
        {
            // A null Name means metadata is already gone, so a repeated call changes nothing; the
            // caller still calls SaveChanges.
            if (document.Name == null)
            {
                return;
            }
            document.Name = null;
            document.EmailProfile = null;
            // ToList takes a snapshot of each collection before every entity in it is marked
            // deleted through the context.
            document.CustomProfileAttributes.ToList().ForEach(dbContext.SetDeletedState);
            document.DocumentDocumentLocations.ToList().ForEach(dbContext.SetDeletedState);
            foreach (var attachment in document.Attachments)
            {
                // Attachment files are deleted from the file system before the attachment rows are
                // removed from the context.
                DeleteFileSafe(attachment.FilePath, document, fileSystem);
            }
            dbContext.DocumentAttachments.RemoveRange(document.Attachments);
        }

        private IDisposable AcquiredDistributedLock<T>(Expression<Action<T>> methodCall) where T : BaseServiceJob
        {
            // Reads the DisableConcurrentResourceExecution attribute declared on the other job
            // type T, so the lock settings come from that job.
            DisableConcurrentResourceExecutionAttribute filter = DisableConcurrentResourceExecutionAttribute.GetAttribute<T>();
            // The method-call expression supplies the job's arguments, so the lock matches the one
            // a real run with these arguments would take.
            Job job = Job.FromExpression(methodCall);
            // The returned handle releases the lock when disposed; callers wrap it in using so it
            // is released on every exit.
            return DisableConcurrentResourceExecutionAttribute.AcquireDistributedLock(hangfireStorageConnection, filter, job);
        }

        /// <summary>
        /// Remove recurrent task if exists.
        /// </summary>
        private void RemoveRecurrentTask([NotNullOrWhiteSpace] string cabinetId)
        {
            Logger.Log(cabinetId: cabinetId, logLevel: NLog.LogLevel.Debug, message: string.Format(Properties.Resource.RemoveRecurrentDeletingExcludedFlexstoreVersionsContentJob, cabinetId));
            // Uses the same id as registration, and RemoveIfExists makes a repeated removal
            // harmless.
            RecurringJob.RemoveIfExists(GetRecurringJobId(cabinetId));
        }
    }
}
