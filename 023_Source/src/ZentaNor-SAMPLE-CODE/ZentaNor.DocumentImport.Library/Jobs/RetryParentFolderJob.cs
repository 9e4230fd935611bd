/*
 * Retries a folder so that a waiting document can be imported under it, counting manual attempts
 * per waiting document. ExecuteAsync skips folders that already have an envelope and throws when
 * the manual limit is passed or the folder's own parent lacks an envelope. Otherwise it calls
 * CreateFolderAsync and sets the folder to Pending. When the run is explicitly cancelled or fails
 * for good, the overrides also update the document in ContinuationJob. They flag
 * PredecessorJobFailed, clear its retry scheduling, save it synchronously and raise a cancellation
 * or error event under the document's id.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EnsureThat;
using ZentaNor.DocumentImport.Configuration;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.DAL.Models.Enumerations;
using ZentaNor.DocumentImport.Exceptions;
using ZentaNor.DocumentImport.Extensions;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.DocumentImport.Models;
using NLog;
using DocumentProcessingCancelledEventArgs = ZentaNor.DocumentImport.Contracts.EventArgs.DocumentProcessingCancelledEventArgs;
using ImportErrorEventArgs = ZentaNor.DocumentImport.Contracts.EventArgs.ImportErrorEventArgs;
using ErrorCode = ZentaNor.DocumentImport.Contracts.Enumerations.ErrorCode;
using CancellationReason = ZentaNor.DocumentImport.Enumerations.CancellationReason;

namespace ZentaNor.DocumentImport.Jobs
{
    /// <summary>
    /// Implementation for retrying to import a parent folder.
    /// </summary>
    internal class RetryParentFolderJob : ImportFolderJobBase
    {
        public RetryParentFolderJob(JobsConfiguration jobsConfiguration, IDocumentImportStorageService storageService,
                               ICreateEnvelopeService createEnvelopeService, IImportManager importManager, ILogger logger,
                               IDocumentImportEventManager eventManager)
            : base(jobsConfiguration, storageService, createEnvelopeService, importManager, logger, eventManager)
        { }

        protected override async Task ExecuteAsync(IEntity entity, EnqueuedImportJobModel jobModel, JobCancellationContext cancellationContext)
        {
            // Throws unless the entity is a FileSystemEntryEntity.
            Ensure.Type.IsOfType(entity, typeof(FileSystemEntryEntity), nameof(entity));

            var folder = GetFolderFromEntity(entity);

            // Nothing to do when the envelope exists; the base finally block still saves the
            // folder.
            if (folder.HasEnvelope())
            {
                Logger.Trace($"Folder {folder.Id} has envelope: {folder.EnvelopeId}.");

                return;
            }

            // Uses >, unlike the document job's >=. With ManualRetryAttempts = 3, counts up to 3
            // go on and 4 stops.
            if (folder.ManualRetryInfo.Attempt > Configuration.ManualRetryAttempts)
            {
                throw new RetriesExhaustedException(folder.Errors.LastOrDefault()?.Message);
            }

            // This is the key into ShouldIncreaseCounter: the waiting document's id, or the
            // folder's own id when there is no continuation.
            var id = jobModel.ContinuationJob?.EntityId ?? folder.Id;

            // The counter is raised only once per key. The first run for a key increments it and
            // stores false, and later runs for the same key skip it until the key is removed by
            // the cancellation, error or base failure paths. Example: Attempt 1 and a new document
            // key gives 2; a second retry for that document leaves it at 2.
            if (!folder.HasEnvelope() &&
                !(folder.ManualRetryInfo.ShouldIncreaseCounter.TryGetValue(id.ToString(), out bool flag) && !flag))
            {
                ++folder.ManualRetryInfo.Attempt;
                folder.ManualRetryInfo.ShouldIncreaseCounter[id.ToString()] = false;
            }

            if (folder.ParentId != null)
            {
                var parent = await StorageService.GetEntityAsync(folder.UserId, folder.ParentId.Value, cancellationContext.Token)
                                                    .ConfigureAwait(false);

                // The base class records this as an error without retrying, so the folder waits
                // until its parent has an envelope.
                if (!parent.HasEnvelope())
                {
                    throw new EntityInvalidOperationException($"Folder {folder.Id} parent {parent.Id} has no envelope.");
                }
            }

            await CreateFolderAsync(folder, cancellationContext.Token).ConfigureAwait(false);
            // Pending is set only after CreateFolderAsync completes without throwing.
            SetState(folder, ImportEntryState.Pending);
        }

        /// <summary>
        /// After the base marks the folder canceled, the waiting document is canceled too. It is
        /// flagged PredecessorJobFailed, gets its own event, and is loaded and saved with
        /// CancellationToken.None. The job token is already cancelled whenever this runs.
        /// </summary>
        protected override void RaiseCancellationEvent(EnqueuedImportJobModel jobModel, FileSystemEntryEntity fileSystemEntryEntity)
        {
            base.RaiseCancellationEvent(jobModel, fileSystemEntryEntity);

            if (jobModel.ContinuationJob != null)
            {
                jobModel.ContinuationJob.PredecessorJobFailed = true;

                var eventArgs = new DocumentProcessingCancelledEventArgs
                {
                    ItemId = jobModel.ContinuationJob.EntityId,
                    ItemSize = fileSystemEntryEntity.Size,
                    CancellationMessage = Properties.Resources.DocumentImportCanceledError
                };

                EventManager.RaiseDocumentProcessingCancelled(eventArgs);

                // This is a blocking load, because the call happens inside the synchronous finally
                // path of ExecuteAsync.
                var entity = StorageService.GetEntityAsync(jobModel.UserId, jobModel.ContinuationJob.EntityId, CancellationToken.None).GetAwaiter().GetResult();

                entity.State = ImportEntryState.Canceled;
                entity.Errors.Add(new ImportError { Message = eventArgs.CancellationMessage });

                entity.ManualRetryInfo.RescheduleManualRetry = false;
                entity.ManualRetryInfo.ShouldIncreaseCounter.Remove(entity.Id.ToString());
                entity.ManualRetryInfo.IsExplicitlyCanceled = true;

                // Removing the document's key from the folder's map lets a later retry of that
                // document raise the folder's counter again. The folder itself is saved by the
                // base finally block.
                fileSystemEntryEntity.ManualRetryInfo.ShouldIncreaseCounter.Remove(entity.Id.ToString());

                UpdateEntityAsync(entity, CancellationToken.None).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Unlike the base, there is no type or CanImport check; any explicitly cancelled run
        /// raises the event.
        /// </summary>
        protected override bool ShouldRaiseCancellationEvent(EnqueuedImportJobModel jobModel, IEntity entity)
        {
            return jobModel.CancellationContext.IsCancellationRequested &&
                   jobModel.CancellationContext.GetCancellationReason() == CancellationReason.Explicit;
        }

        /// <summary>
        /// This runs only when the folder ends Failed, not on a retry. After the folder's own
        /// event, the waiting document's retry scheduling is cleared and its key removed from the
        /// folder's map. A second error is then raised under the document's id. Example: a folder
        /// code of RetriesExhausted gives ParentFolderRetriesExhausted; any other code gives
        /// ParentFolderFailedToCreate.
        /// </summary>
        protected override void RaiseErrorEvent(FileSystemEntryEntity fileSystemEntryEntity, Exception ex, EnqueuedImportJobModel jobModel)
        {
            base.RaiseErrorEvent(fileSystemEntryEntity, ex, jobModel);

            if (jobModel.ContinuationJob != null)
            {
                var parent = GetEntityAsync(jobModel.UserId, jobModel.ContinuationJob.EntityId, jobModel.CancellationContext.Token)
                                .GetAwaiter().GetResult() as FileSystemEntryEntity;

                // The continuation document is held in parent. If it cannot be loaded, its update
                // is skipped, but the flag and the event below still happen.
                if (parent != null)
                {
                    parent.ManualRetryInfo.RescheduleManualRetry = false;
                    parent.ManualRetryInfo.ShouldIncreaseCounter.Remove(parent.Id.ToString());
                    parent.ManualRetryInfo.IsExplicitlyCanceled = false;

                    fileSystemEntryEntity.ManualRetryInfo.ShouldIncreaseCounter.Remove(parent.Id.ToString());

                    UpdateEntityAsync(parent, CancellationToken.None).GetAwaiter().GetResult();
                }

                jobModel.ContinuationJob.PredecessorJobFailed = true;

                EventManager.RaiseImportError(new ImportErrorEventArgs
                {
                    ErrorCode = fileSystemEntryEntity.ErrorCode == (int)ErrorCode.RetriesExhausted
                                    ? ErrorCode.ParentFolderRetriesExhausted
                                    : ErrorCode.ParentFolderFailedToCreate,
                    Exception = new RetriesExhaustedException(Properties.Resources.DocumentImportParentFolderFailureGroupHeader),
                    ItemId = jobModel.ContinuationJob.EntityId,
                    ItemSize = fileSystemEntryEntity.Size,
                    IsFolder = false
                });
            }
        }
    }
}
