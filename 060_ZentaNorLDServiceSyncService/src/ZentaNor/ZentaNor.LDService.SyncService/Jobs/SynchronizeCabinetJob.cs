/*
 * Runs one pass of synchronizing a cabinet against a remote change feed, then enqueues another run
 * of itself unless the purged-item search reports it is finished. ExecuteImpl loads the cabinet
 * with its repository and sync status, checks the preconditions and opens a sync session if
 * needed. It then runs either the change search or, once a change search has completed and set
 * StartPurgedServermod, the purged-item search. Change items are split: container items update
 * existing DocumentLocation rows, and all others fan out to per-document synchronize or delete
 * jobs. Progress markers and job counters are kept on the detached cabinet and written back
 * through a fresh context via AttachCabinet.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using EnsureThat;
using Hangfire;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Extensions;
using ZentaNor.LDService.Common.Helpers;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models.Enums;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Properties;
using ZentaNor.Rest.Client.DTO;
using NLog;

namespace ZentaNor.LDService.SyncService.Jobs
{
    /// <summary>
    /// Cabinet synchronization periodic job.
    /// Fetch all updated documents and
    /// enqueue jobs for updating those documents into local storages.
    /// </summary>
    [DisableConcurrentResourceExecution("Cabinet:{0}", 1)]
    internal sealed class SynchronizeCabinetJob : BaseServiceJob
    {
        /// <summary>
        /// Supplies the adapter used for the remote searches of the given cabinet.
        /// </summary>
        private readonly IOperationalDradaZosFactory clientsFactory;
        private readonly IServiceSettingsManager serviceSettingsManager;

        /// <summary>
        /// Set by each public entry point before ExecuteImpl runs, and used only in the start and
        /// finish log messages.
        /// </summary>
        private string JobDisplayName { get; set; }

        public SynchronizeCabinetJob([NotNull] IStorageContextFactory contextFactory, [NotNull] IBackgroundJobClient backgroundJobClient, [NotNull] IOperationalDradaZosFactory clientsFactory,
            [NotNull] IServiceSettingsManager serviceSettingsManager, [NotNull] ILoggerProvider loggerProvider) : base(contextFactory, backgroundJobClient, loggerProvider)
        {
            this.clientsFactory = Ensure.Any.IsNotNull(clientsFactory, nameof(clientsFactory));
            this.serviceSettingsManager = Ensure.Any.IsNotNull(serviceSettingsManager, nameof(serviceSettingsManager));
        }

        /// <summary>
        /// Execute job for cabinet synchronization with forced changes search.
        ///
        /// IMPORTANT: Only in EMERGENCY cases this method should be used! 
        /// Because the Force search in the ND API is a very HEAVY operation
        /// and could lead to rate limit restrictions.
        /// </summary>
        /// <param name="cabinetId">Cabinet id.</param>
        /// <param name="cancellationToken">Job cancellation token</param>
        [Queue("forcesync")]
        [DisplayNameResource(nameof(Resource.ForcedSynchronizeCabinetDisplayName))]
        public void ExecuteForce([NotNullOrWhiteSpace] string cabinetId, IJobCancellationToken cancellationToken)
        {
            // The display name is built from the resource format with the cabinet id, so the start
            // and finish logs name the forced variant.
            JobDisplayName = string.Format(Resource.ForcedSynchronizeCabinetDisplayName, cabinetId);

            // Both entry points share the same work and differ only in their Hangfire queue and
            // display name.
            ExecuteImpl(cabinetId, cancellationToken);
        }

        /// <summary>
        /// Execute job for cabinet synchronization.
        /// </summary>
        /// <param name="cabinetId">Cabinet id.</param>
        /// <param name="cancellationToken">Job cancellation token</param>
        [Queue("synchronization")]
        [DisplayNameResource(nameof(Resource.SynchronizeCabinetDisplayName))]
        public void Execute([NotNullOrWhiteSpace] string cabinetId, IJobCancellationToken cancellationToken)
        {
            JobDisplayName = string.Format(Resource.SynchronizeCabinetDisplayName, cabinetId);

            ExecuteImpl(cabinetId, cancellationToken);
        }

        private void ExecuteImpl([NotNullOrWhiteSpace] string cabinetId, IJobCancellationToken cancellationToken)
        {
            // Throws for a null, empty or whitespace id before any storage or remote access
            // happens.
            Ensure.String.IsNotNullOrWhiteSpace(cabinetId, nameof(cabinetId));
            Logger.Log(cabinetId, logLevel: LogLevel.Debug, message: string.Format(Resource.JobStartedLogMessage, JobDisplayName));

            Cabinet cabinet;
            using (var dbContext = StorageContextFactory.GetStorageContext())
            {
                // Repository and SyncStatus are eager-loaded so they remain usable after this
                // context is disposed. SingleOrDefault yields null when no cabinet has this id,
                // and throws if more than one does.
                cabinet = dbContext.Cabinets.Include(c => c.Repository)
                    .Include(c => c.SyncStatus)
                    .SingleOrDefault(c => c.Id == cabinetId);

                // The possibly null cabinet is passed along with the id; a false result ends the
                // job without enqueuing a follow-up.
                if (!CanPerformSyncActionsWith(cabinet, cabinetId))
                    return;

                if (!CanPerformSync(cabinet, serviceSettingsManager))
                    return;

                // Must run inside this context so that a newly created sync status is inserted by
                // its SaveChanges. After the using block the cabinet is detached.
                OpenSyncSessionIfNeeded(dbContext, cabinet);
            }

            // Checked after the storage work and before any remote call.
            cancellationToken.ThrowIfCancellationRequested();

            var dradaZo = clientsFactory.GetOperationalDradaZoForCabinet(cabinet);
            bool isSynchronizationFinished = false;

            // In this file StartPurgedServermod is set only when a change search completes, and a
            // freshly opened session has no value for it, so every new session starts with the
            // change search.
            if (cabinet.SyncStatus.StartPurgedServermod.HasValue)
            {
                isSynchronizationFinished = ServermodSearchPurged(dradaZo, cabinet, cancellationToken);
            }
            else
            {
                // The result of the change search is not captured, so isSynchronizationFinished
                // stays false and a follow-up run is always enqueued after this branch.
                ServermodSearch(dradaZo, cabinet, cancellationToken);
            }

            // Если при поиске повезло и проиндексировалось все что хотелось, то дальше отправлять задачу не нужно
            if (!isSynchronizationFinished)
            {
                // When the priority setting is on, the follow-up goes through ExecuteForce and
                // therefore the "forcesync" queue. JobCancellationToken.Null is a placeholder that
                // Hangfire replaces with the real token when the job runs.
                if (EnvironmentHelper.SynchronizeCabinetUsePriorityQueue)
                {
                    EnqueueJob<SynchronizeCabinetJob>(job => job.ExecuteForce(cabinetId, JobCancellationToken.Null));
                }
                else
                {
                    EnqueueJob<SynchronizeCabinetJob>(job => job.Execute(cabinetId, JobCancellationToken.Null));
                }
            }

            Logger.Log(cabinetId, logLevel: LogLevel.Debug, message: string.Format(Resource.JobFinishedLogMessage, JobDisplayName));
        }

        private void ServermodSearch(IOperationalDradaZoAdapter client, Cabinet cabinet, IJobCancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Searches for changes starting at the cabinet's SyncMod, passing the shutdown token
            // so the remote call stops on server shutdown.
            NdDocSyncItemsList changesInServermod = client.SyncSearch(cabinet.Id, cabinet.SyncMod, true, true, null, cancellationToken.ShutdownToken).ToResultOrExceptionWithLog(Logger, cabinet.Id);

            if (changesInServermod.SyncItems.Any())
            {
                List<NdDocumentStat> syncItemsToProcess = new List<NdDocumentStat>();
                List<DocumentLocation> documentLocationsToSync = new List<DocumentLocation>();

                foreach (var syncItems in changesInServermod.SyncItems)
                {
                    // Container items are never synchronized as documents. Their location is
                    // recorded only when GetDocumentLocation recognizes the extension; an item
                    // matched by its envelope marker alone yields null and is only logged.
                    if (ContainerItem(syncItems))
                    {
                        // add containers to sync document locations
                        var location = GetDocumentLocation(syncItems);
                        if (location != null)
                        {
                            documentLocationsToSync.Add(location);
                        }

                        Logger.Log(cabinet.Id, logLevel: LogLevel.Debug,
                            message: string.Format(Resource.SkipSynchronizationForDocumentWithExtension,
                                syncItems.Id, syncItems.Extension, syncItems.DocModNum));

                        continue;
                    }

                    // add other items to syncItemsToProcess
                    syncItemsToProcess.Add(syncItems);

                    // Обновляем статус для отображения в дашбоарде
                    if (syncItems.Deleted)
                    {
                        // These counters change on the detached cabinet; AttachCabinet later marks
                        // them modified so they are written.
                        cabinet.SyncStatus.DeleteDocumentJobsCount++;
                    }
                    else
                    {
                        cabinet.SyncStatus.SynchronizeDocumentJobsCount++;
                    }
                }

                // скидываем в бд синхронизированные контейнеры
                if (documentLocationsToSync.Any())
                {
                    // Collecting the envelope ids lets a single query fetch every matching row.
                    var locations = documentLocationsToSync.Select(l => l.EnvelopeId).ToArray();

                    using (var dbContext = StorageContextFactory.GetStorageContext())
                    {
                        // Only rows that already exist are updated; locations missing from storage
                        // are not inserted here.
                        var existingDocLocationsInDb = dbContext.DocumentLocations.Where(dbEntity => locations.Contains(dbEntity.EnvelopeId)).ToList();
                        foreach (var dbDocumentLocation in existingDocLocationsInDb)
                        {
                            // A row owned by another cabinet is logged as an error and left
                            // untouched.
                            if (dbDocumentLocation.CabinetId != cabinet.Id)
                            {
                                Logger.Log(cabinet.Id, logLevel: LogLevel.Error,
                                          message: string.Format(Resource.DocumentLocationWrongCabinetError,
                                              dbDocumentLocation.EnvelopeId, dbDocumentLocation.CabinetId, cabinet.Id));
                                continue;
                            }

                            // If the batch holds several locations with one envelope id, the first
                            // one wins.
                            var newLocation = documentLocationsToSync.First(l => l.EnvelopeId == dbDocumentLocation.EnvelopeId);

                            // A changed type is only logged; the stored Type keeps its old value
                            // while the other fields are still overwritten.
                            if (dbDocumentLocation.Type != newLocation.Type)
                            {
                                Logger.Log(cabinet.Id, logLevel: LogLevel.Error,
                                          message: string.Format(Resource.DocumentLocationTypeHasChangedError,
                                              dbDocumentLocation.EnvelopeId, dbDocumentLocation.Type, newLocation.Type));
                            }

                            dbDocumentLocation.Name = newLocation.Name;
                            dbDocumentLocation.LocationId = newLocation.LocationId;
                            dbDocumentLocation.IsDeleted = newLocation.IsDeleted;
                            dbDocumentLocation.UpdatedUtc = DateTime.UtcNow;
                        }

                        dbContext.SaveChanges();
                    }
                }

                // если есть элементы для обработки, обрабатываем их
                if (syncItemsToProcess.Any())
                {
                    // With isInitialSync true, ProcessSyncItem passes logDeleteDocument false, so
                    // deletes found while syncing from DocModNum 0 are not logged as document
                    // deletions.
                    bool isInitialSync = (cabinet.SyncStatus.StartSyncMod == 0); // start of the cabinet synchronization since DocModNum 0
                    EnqueueJobs(syncItemsToProcess, cancellationToken, documentToSync => ProcessSyncItem(documentToSync, cabinet.Id, isInitialSync));
                }
            }

            // обновляем состояние кабинета
            bool isSynchronizationFinished = changesInServermod.IsSynchronizationFinished(cabinet.SyncMod, out var lastSyncDocModNum);
            using (var dbContext = StorageContextFactory.GetStorageContext())
            {
                // Attaching records the current values as unchanged, so the counter edits made
                // earlier must be flagged explicitly, while changes made after the attach are
                // detected on SaveChanges.
                AttachCabinet(dbContext, cabinet);

                if (isSynchronizationFinished)
                {
                    // Records the position the change search reached and copies PurgedServermod
                    // into StartPurgedServermod, which sends the next run into the purged branch.
                    cabinet.SyncStatus.FinishSyncMod = cabinet.SyncMod;
                    // strictly synchronized cabinet - ready for purging
                    cabinet.SyncStatus.StartPurgedServermod = cabinet.PurgedServermod;
                }
                else
                {
                    if (lastSyncDocModNum != -1L)
                    {
                        // Moves the resume point forward for the next run, e.g. SyncMod 100 and a
                        // last DocModNum of 250 give SyncMod 250.
                        cabinet.SyncMod = lastSyncDocModNum;
                    }
                }

                dbContext.SaveChanges();
            }
        }

        private static bool ContainerItem(NdDocumentStat syncItem)
        {
            // An item counts as a container when its extension is in the helper's list (ignoring
            // case) or its envelope contains any of the three markers.
            return ContainersHelper.NdContainerExtensions.Contains(syncItem.Extension, StringComparer.OrdinalIgnoreCase)
                || syncItem.Envelope.Contains(":^C")
                || syncItem.Envelope.Contains(":^F")
                || syncItem.Envelope.Contains(":^W");
        }

        #region Process Job Common

        private void ProcessSyncItem(NdDocumentStat documentToSync, string cabinetId, bool isInitialSync)
        {
            // Deleted items take the delete path; all other items become a SynchronizeDocumentJob
            // carrying the envelope and DocModNum.
            if (documentToSync.Deleted)
            {
                ProcessDeleteItem(cabinetId, documentToSync.Id, documentToSync.DocModNum, !isInitialSync);
                return;
            }

            EnqueueJob<SynchronizeDocumentJob>(job =>
                job.Execute(documentToSync.Id, cabinetId, documentToSync.Envelope, documentToSync.DocModNum, JobCancellationToken.Null));
        }

        private void ProcessDeleteItem(string cabinetId, string documentId, long docModNum, bool logDeleteDocument)
        {
            // With duplicate checking on, every stored document with this id, in any cabinet, gets
            // its own delete job with its own CabinetId. If none is found, the single delete for
            // the given cabinet below is still enqueued.
            if (EnvironmentHelper.CheckAndDeleteDuplicates)
            {
                List<Document> matchedDocuments;
                using (var dbContext = StorageContextFactory.GetStorageContext())
                {
                    matchedDocuments = dbContext.Documents.Where(d => d.DocumentId == documentId).ToList();
                }

                if (matchedDocuments.Any())
                {
                    foreach (var document in matchedDocuments)
                    {
                        // Hangfire serializes the call arguments at enqueue time, so each job
                        // keeps the DocumentId and CabinetId of its own loop item.
                        EnqueueJob<DeleteDocumentJob>(job => job.Execute(document.DocumentId, document.CabinetId, docModNum, logDeleteDocument, JobCancellationToken.Null));
                    }

                    return;
                }
            }

            EnqueueJob<DeleteDocumentJob>(job => job.Execute(documentId, cabinetId, docModNum, logDeleteDocument, JobCancellationToken.Null));
        }

        #endregion

        #region Purged

        private bool ServermodSearchPurged(IOperationalDradaZoAdapter client, Cabinet cabinet, IJobCancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Searches purged items starting at the cabinet's PurgedServermod marker.
            var changesInServermod = client.SyncSearchPurged(cabinet.Id, cabinet.PurgedServermod, cancellationToken.ShutdownToken).ToResultOrExceptionWithLog(Logger, cabinet.Id);

            if (changesInServermod.PurgedItems.Any())
            {
                // Purged items are always deleted without deletion logging.
                EnqueueJobs(changesInServermod.PurgedItems, cancellationToken, document => ProcessDeleteItem(cabinet.Id, document.Id, document.DocModNum, false));
                cabinet.SyncStatus.PurgedDocumentJobsCount += changesInServermod.PurgedItems.Count();
            }

            // обновляем состояние кабинета
            bool isSynchronizationFinished = changesInServermod.IsSynchronizationFinished(cabinet.PurgedServermod, out var lastSyncDocModNum);
            using (var dbContext = StorageContextFactory.GetStorageContext())
            {
                AttachCabinet(dbContext, cabinet);

                // в случае успеха
                if (isSynchronizationFinished)
                {
                    // On completion, the reached position is recorded and the session is closed
                    // through this same context, so the following SaveChanges also persists the
                    // closing.
                    cabinet.SyncStatus.FinishPurgedServermod = cabinet.PurgedServermod;
                    cabinet.CloseSyncSessionIfNeeded(dbContext, Logger, LogLevel.Debug, Resource.CabinetSyncSessionIsFinished);
                }
                else
                {
                    if (lastSyncDocModNum != -1L)
                    {
                        cabinet.PurgedServermod = lastSyncDocModNum;
                    }
                }

                dbContext.SaveChanges();
            }

            // This is the only place that returns true, which stops ExecuteImpl from enqueuing
            // another run.
            return isSynchronizationFinished;
        }

        #endregion

        /// <summary>
        /// When a maximum degree of parallelism is configured, the processor runs concurrently and
        /// cancellation comes from the shutdown token through Parallel.ForEach. Otherwise items run
        /// in order, with a cancellation check before each one. Each processor opens its own
        /// storage context when it needs one.
        /// </summary>
        private static void EnqueueJobs<T>(IEnumerable<T> collection, IJobCancellationToken cancellationToken, Action<T> processor)
        {
            var maxDegreeOfParallelism = EnvironmentHelper.SynchronizeCabinetSyncItemsMaxDegreeOfParallelism;
            if (maxDegreeOfParallelism.HasValue)
            {
                Parallel.ForEach(collection, new ParallelOptions
                {
                    CancellationToken = cancellationToken.ShutdownToken,
                    MaxDegreeOfParallelism = maxDegreeOfParallelism.Value
                }, processor);
                return;
            }

            foreach (var element in collection)
            {
                cancellationToken.ThrowIfCancellationRequested();

                processor(element);
            }
        }

        private void OpenSyncSessionIfNeeded(DbContext dbContext, Cabinet cabinet)
        {
            // A new session starts when none exists or the previous one has finished; an
            // unfinished session is reused, so its counters keep accumulating across runs.
            if (cabinet.SyncStatus == null || cabinet.SyncStatus.SyncJobFinishedUtc != null)
            {
                cabinet.SyncStatus = new CabinetSyncStatus
                {
                    CabinetId = cabinet.Id,
                    StartSyncMod = cabinet.SyncMod,
                    SyncJobStartedUtc = DateTime.UtcNow
                };
                // Inserts the new status row with StartSyncMod taken from the cabinet's current
                // SyncMod, which is 0 for a first synchronization.
                dbContext.SaveChanges();

                Logger.Log(cabinet.Id, logLevel: LogLevel.Info, message: Resource.SynchronizationSessionHasBeenStarted);
            }
        }

        /// <summary>
        /// The cabinet comes from an earlier, disposed context, so it must be attached before its
        /// changes can be saved.
        /// </summary>
        private static void AttachCabinet(LdServiceStorageDbContext dbContext, Cabinet cabinet)
        {
            dbContext.Cabinets.Attach(cabinet);

            // The counters were incremented before the attach, so without these calls their new
            // values would not be written.
            dbContext.SetIsModified<CabinetSyncStatus, long>(cabinet.SyncStatus, s => s.SynchronizeDocumentJobsCount);
            dbContext.SetIsModified<CabinetSyncStatus, long>(cabinet.SyncStatus, s => s.DeleteDocumentJobsCount);
            dbContext.SetIsModified<CabinetSyncStatus, long>(cabinet.SyncStatus, s => s.PurgedDocumentJobsCount);
        }

        /// <summary>
        /// Maps a container item to a location whose LocationId is the item id and whose EnvelopeId
        /// is its envelope.
        /// </summary>
        private static DocumentLocation GetDocumentLocation(NdDocumentStat syncItem)
        {
            var res = new DocumentLocation
            {
                EnvelopeId = syncItem.Envelope,
                Name = syncItem.Name,
                LocationId = syncItem.Id,
                IsDeleted = syncItem.Deleted
            };

            // Only the folder, workspace and case extensions produce a location, compared without
            // regard to case; any other extension falls through to null.
            if ("ndfld".Equals(syncItem.Extension, StringComparison.OrdinalIgnoreCase))
            {
                res.Type = DocumentLocationType.Folder;
                return res;
            }
            else if ("ndws".Equals(syncItem.Extension, StringComparison.OrdinalIgnoreCase))
            {
                res.Type = DocumentLocationType.Workspace;
                return res;
            }
            else if ("ndcs".Equals(syncItem.Extension, StringComparison.OrdinalIgnoreCase))
            {
                res.Type = DocumentLocationType.Case;
                return res;
            }

            return null;
        }
    }
}
