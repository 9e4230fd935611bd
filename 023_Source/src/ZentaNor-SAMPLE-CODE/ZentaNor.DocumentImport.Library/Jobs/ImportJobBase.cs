/*
 * Runs one import job against a stored entity and turns its outcome into a saved state.
 * ExecuteAsync checks the attempt limit, loads the entity, lets a subclass do the work, then sorts
 * any exception into cancellation, invalid operation or failure. A failure either sets the entity
 * to Retry or to Failed and raises an error event. The entity is written back once in the finally
 * block, after any explicit-cancellation event. The virtual hooks (ShouldRetry,
 * GetErrorCodeFromException, the event raisers) are where subclasses change that policy, and
 * EnqueueEntities fans child files and folders out into new jobs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EnsureThat;
using ZentaNor.DocumentImport.Configuration;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.DAL.Models.Enumerations;
using ZentaNor.DocumentImport.Enumerations;
using ZentaNor.DocumentImport.Exceptions;
using ZentaNor.DocumentImport.Extensions;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.DocumentImport.Models;
using NLog;
using ImportErrorEventArgs = ZentaNor.DocumentImport.Contracts.EventArgs.ImportErrorEventArgs;
using ErrorCode = ZentaNor.DocumentImport.Contracts.Enumerations.ErrorCode;
using DocumentProcessingCancelledEventArgs = ZentaNor.DocumentImport.Contracts.EventArgs.DocumentProcessingCancelledEventArgs;
using CancellationReason = ZentaNor.DocumentImport.Enumerations.CancellationReason;

namespace ZentaNor.DocumentImport.Jobs
{
    /// <summary>
    /// Base job implementation, covers main using cases: obtaining entity, executing job, handling exception,
    /// error handling, state transferring and logging.
    /// </summary>
    internal abstract class ImportJobBase : IJob
    {
        /// <summary>
        /// Used only inside log messages, to say what kind of entity is being processed.
        /// </summary>
        protected abstract string EntityName { get; }

        protected JobsConfiguration Configuration { get; }
        protected IDocumentImportEventManager EventManager { get; }
        protected IDocumentImportStorageService StorageService { get; }
        protected IImportManager ImportManager { get; }
        protected ILogger Logger { get; }

        /// <summary>
        /// When true, every run increments entity.Attempt before the subclass work starts. The new
        /// value is saved by the update in the finally block even if the work then fails.
        /// </summary>
        protected virtual bool ShouldIncreaseUploadAttemptsCounter => true;

        protected ImportJobBase(JobsConfiguration jobsConfiguration, IDocumentImportStorageService storageService,
                                IImportManager importManager, ILogger logger, IDocumentImportEventManager eventManager)
        {
            Configuration = Ensure.Any.IsNotNull(jobsConfiguration, nameof(jobsConfiguration));
            EventManager = Ensure.Any.IsNotNull(eventManager, nameof(eventManager));
            StorageService = Ensure.Any.IsNotNull(storageService, nameof(storageService));
            ImportManager = Ensure.Any.IsNotNull(importManager, nameof(importManager));
            Logger = Ensure.Any.IsNotNull(logger, nameof(logger));
        }

        /// <summary>
        /// Returns true only when a FileSystemEntryEntity failed and was set to Retry. Success,
        /// cancellation, invalid operations, final failures, an exceeded limit and a missing entity
        /// all return false.
        /// </summary>
        public async Task<bool> ExecuteAsync(EnqueuedImportJobModel jobModel)
        {
            Ensure.Any.IsNotNull(jobModel, nameof(jobModel));
            Ensure.Guid.IsNotEmpty(jobModel.EntityId, nameof(jobModel.EntityId));

            Logger.Trace($"Start processing {EntityName}.");
            Logger.Trace($"Reading {EntityName} entity {jobModel.EntityId} from the database.");

            // Checked before the entity is read, so an over-limit job neither loads nor saves
            // anything. Example with RetryAttempts = 3: attempt 4 stops here and attempt 3 goes
            // on.
            if (jobModel.Attempt > Configuration.RetryAttempts)
            {
                Logger.Trace($"Maximum retry attempts ({Configuration.RetryAttempts}) exceeded, current attempt: {jobModel.Attempt}");

                return false;
            }

            var entity = await GetEntityAsync(jobModel.UserId, jobModel.EntityId, jobModel.CancellationContext.Token)
                                .ConfigureAwait(false);

            // Returning before the try block means no error is recorded and no update is attempted
            // for a missing entity.
            if (entity == null)
            {
                Logger.Error($"{jobModel.JobType}: Entity {EntityName} entity {jobModel.EntityId} is missing in the database.");

                return false;
            }

            try
            {
                {
                    var token = jobModel.CancellationContext.Token;
                    {
                        // A token that is already cancelled throws into the cancellation catch
                        // below. In that case neither the attempt counter nor the subclass work
                        // runs.
                        token.ThrowIfCancellationRequested();
                    }

                    if (ShouldIncreaseUploadAttemptsCounter)
                    {
                        ++entity.Attempt;
                    }

                    // Whatever this throws is classified by the catch blocks below. Its exception
                    // type decides the error code and whether a retry happens.
                    await ExecuteAsync(entity, jobModel, jobModel.CancellationContext).ConfigureAwait(false);
                }
            }
            catch (Exception e) when (e is OperationCanceledException || e is ThreadAbortException)
            {
                // Cancellation and abort are only logged here: state and errors stay as they were.
                // The finally block decides whether an explicit cancellation event is raised.
                Logger.Info(e, $"Processing {EntityName} entity {jobModel.EntityId} is canceled or aborted.");
            }
            catch (EntityInvalidOperationException e)
            {
                // An invalid operation is recorded as an error but changes neither state nor error
                // code, and it never schedules a retry.
                entity.Errors.Add(new ImportError(e));

                Logger.Error(e, $"{jobModel.JobType}: Invalid operation on {EntityName} entity {jobModel.EntityId}.");
            }
            catch (Exception e)
            {
                // Captured before the new error is appended, so the comparison below sees the
                // previous last message.
                var latestErrorMessage = entity.Errors.LastOrDefault()?.Message;

                entity.Errors.Add(new ImportError(e));

                Logger.Error(e, $"Failed to import {EntityName} entity {jobModel.EntityId}.");

                // Only file system entries get an error code, a state change and events; any other
                // IEntity just gets the error appended.
                if (entity is FileSystemEntryEntity fileSystemEntryEntity)
                {
                    var oldErrorCode = fileSystemEntryEntity.ErrorCode;
                    SetErrorCode(fileSystemEntryEntity, GetErrorCodeFromException(e));

                    // The manual retry counter restarts at 0 when this failure differs from the
                    // previous one, by a new code or a new message. It is not reset for
                    // RetriesExhausted, so the exhausted count stays. Example: previous code
                    // Unknown with message "A", now InvalidMetadata, gives a reset. Same code and
                    // same message keeps the counter.
                    if (fileSystemEntryEntity.ErrorCode != (int)ErrorCode.RetriesExhausted &&
                        (fileSystemEntryEntity.ErrorCode != oldErrorCode ||
                         !string.Equals(fileSystemEntryEntity.Errors.Last().Message, latestErrorMessage)))
                    {
                        fileSystemEntryEntity.ManualRetryInfo.Attempt = 0;
                    }

                    // No error event is raised for a retriable failure. The finally block still
                    // saves the Retry state before the true result reaches the caller.
                    if (ShouldRetry(jobModel, e))
                    {
                        Logger.Debug($"Retrying {EntityName} entity {jobModel.EntityId} (attempts {fileSystemEntryEntity.Attempt}).");
                        SetState(fileSystemEntryEntity, ImportEntryState.Retry);

                        return true;
                    }

                    // On final failure, manual retry scheduling and this entity's own key in
                    // ShouldIncreaseCounter are cleared before the error event.
                    SetState(fileSystemEntryEntity, ImportEntryState.Failed);
                    fileSystemEntryEntity.ManualRetryInfo.RescheduleManualRetry = false;
                    fileSystemEntryEntity.ManualRetryInfo.ShouldIncreaseCounter.Remove(fileSystemEntryEntity.Id.ToString());
                    fileSystemEntryEntity.ManualRetryInfo.IsExplicitlyCanceled = false;

                    RaiseErrorEvent(fileSystemEntryEntity, e, jobModel);
                }
            }
            finally
            {
                // This runs before the update so that the state and error the cancellation event
                // adds are saved in the same write.
                RaiseCancellationEventIfNeeded(jobModel, entity);

                // A false result is only logged; it does not change what ExecuteAsync returns.
                if (!await UpdateEntityAsync(entity, jobModel.CancellationContext.Token).ConfigureAwait(false))
                {
                    Logger.Error($"{jobModel.JobType}: Failed to update the {EntityName} entity {jobModel.EntityId} is missing in the database.");
                }
                else
                {
                    Logger.Trace($"Updated {EntityName} entity {jobModel.EntityId} in the database.");
                }
            }

            Logger.Info($"Finish processing {EntityName} entity {jobModel.EntityId}.");

            return false;
        }

        /// <summary>
        /// Subclass job body. It signals failure by throwing, and the exception type drives
        /// GetErrorCodeFromException and ShouldRetry.
        /// </summary>
        protected abstract Task ExecuteAsync(IEntity entity, EnqueuedImportJobModel jobModel, JobCancellationContext cancellationContext);

        /// <summary>
        /// Returning null makes ExecuteAsync stop with false and nothing saved.
        /// </summary>
        protected abstract Task<IEntity> GetEntityAsync(string userId, Guid entryId, CancellationToken cancellationToken);

        protected abstract Task<bool> UpdateEntityAsync(IEntity entity, CancellationToken cancellationToken);

        private void RaiseCancellationEventIfNeeded(EnqueuedImportJobModel jobModel, IEntity entity)
        {
            if (ShouldRaiseCancellationEvent(jobModel, entity))
            {
                RaiseCancellationEvent(jobModel, entity as FileSystemEntryEntity);
            }
        }

        /// <summary>
        /// The event carries the entity's current ErrorCode, so SetErrorCode has to run first, as
        /// ExecuteAsync does.
        /// </summary>
        protected virtual void RaiseErrorEvent(FileSystemEntryEntity fileSystemEntryEntity, Exception ex, EnqueuedImportJobModel jobModel)
        {
            var eventArgs = new ImportErrorEventArgs
            {
                ErrorCode = (ErrorCode)fileSystemEntryEntity.ErrorCode,
                Exception = ex,
                ItemId = fileSystemEntryEntity.Id,
                ItemSize = fileSystemEntryEntity.Size,
                IsFolder = fileSystemEntryEntity.IsFolder
            };

            EventManager.RaiseImportError(eventArgs);
        }

        /// <summary>
        /// Marks the entry Canceled and explicitly canceled and stops any rescheduled manual retry.
        /// The cancellation message is appended only after the event is raised. Persistence comes
        /// from the update that follows in ExecuteAsync's finally block.
        /// </summary>
        protected virtual void RaiseCancellationEvent(EnqueuedImportJobModel jobModel, FileSystemEntryEntity fileSystemEntryEntity)
        {
            SetState(fileSystemEntryEntity, ImportEntryState.Canceled);

            fileSystemEntryEntity.ManualRetryInfo.RescheduleManualRetry = false;
            fileSystemEntryEntity.ManualRetryInfo.ShouldIncreaseCounter.Remove(fileSystemEntryEntity.Id.ToString());
            fileSystemEntryEntity.ManualRetryInfo.IsExplicitlyCanceled = true;

            var eventArgs = new DocumentProcessingCancelledEventArgs
            {
                ItemId = fileSystemEntryEntity.Id,
                ItemSize = fileSystemEntryEntity.Size,
                CancellationMessage = Properties.Resources.DocumentImportCanceledError
            };

            EventManager.RaiseDocumentProcessingCancelled(eventArgs);
            fileSystemEntryEntity.Errors.Add(new ImportError { Message = eventArgs.CancellationMessage });
        }

        protected virtual bool ShouldRaiseCancellationEvent(EnqueuedImportJobModel jobModel, IEntity entity)
        {
            // All three must hold: cancellation requested, reason Explicit, and a file system
            // entry. CanImport then has the final say. Any other cancellation reason never raises
            // the event.
            if (jobModel.CancellationContext.IsCancellationRequested &&
                jobModel.CancellationContext.GetCancellationReason() == CancellationReason.Explicit &&
                entity is FileSystemEntryEntity fileSystemEntryEntity)
            {
                return fileSystemEntryEntity.CanImport();
            }

            return false;
        }

        /// <summary>
        /// The three listed exception types never retry. Otherwise, with RetryAttempts = 3,
        /// attempts 1 and 2 retry and attempt 3 fails for good.
        /// </summary>
        protected virtual bool ShouldRetry(EnqueuedImportJobModel jobModel, Exception ex)
        {
            if (ex != null && (ex is EntityAttributesValidationException ||
                ex is RetriesExhaustedException || ex is RemoveDocumentFailedException))
            {
                return false;
            }

            return jobModel.Attempt < Configuration.RetryAttempts;
        }

        /// <summary>
        /// InvalidProfiles takes priority even when content-hash errors are also present. A list
        /// without any InvalidContentHash error, an empty one included, maps to InvalidMetadata. A
        /// list that has content-hash errors but no profile error maps to Unknown.
        /// </summary>
        protected virtual int GetErrorCodeFromException(Exception ex)
        {
            if (ex is RetriesExhaustedException)
            {
                return (int)ErrorCode.RetriesExhausted;
            }

            if (ex is EntityAttributesValidationException validationException)
            {
                if (validationException.ValidationErrors.Any(error => error.Type == ValidationErrorType.InvalidProfiles))
                {
                    return (int)ErrorCode.InvalidProfiles;
                }

                if (!validationException.ValidationErrors.Any(error => error.Type == ValidationErrorType.InvalidContentHash))
                {
                    return (int)ErrorCode.InvalidMetadata;
                }

                return (int)ErrorCode.Unknown;
            }

            return (int)ErrorCode.Unknown;
        }

        /// <summary>
        /// The input is materialized once because it is enumerated several times. Files are
        /// enqueued before folders, and completed items are skipped. A cancellation throws partway
        /// through, leaving jobs already enqueued in place. Example: 3 files with one completed
        /// plus 2 open folders returns 2 + 2 = 4.
        /// </summary>
        protected int EnqueueEntities(IEnumerable<FileSystemEntryEntity> entityCollection, JobCancellationContext cancellationContext)
        {
            var candidateCount = 0;
            var folderCount = 0;
            var fileSystemItemCollection = entityCollection.ToList();

            Logger.Trace($"Queuing {fileSystemItemCollection.Count} children entities.");

            foreach (var fileSystemItem in fileSystemItemCollection.Where(e => !e.IsFolder))
            {
                cancellationContext.Token.ThrowIfCancellationRequested();

                if (fileSystemItem.IsImportCompleted())
                {
                    Logger.Trace($"File entity {fileSystemItem.Id} skipped due to {fileSystemItem.State} state.");

                    continue;
                }

                ImportManager.Enqueue(new EnqueuedImportJobModel(fileSystemItem.UserId, fileSystemItem.ImportSessionId,
                                                                 fileSystemItem.Id, typeof(ImportDocumentJob), cancellationContext));
                candidateCount++;
            }

            foreach (var folder in fileSystemItemCollection.Where(e => e.IsFolder))
            {
                cancellationContext.Token.ThrowIfCancellationRequested();

                if (folder.IsImportCompleted())
                {
                    Logger.Trace($"Folder entity {folder.Id} skipped due to {folder.State} state.");

                    continue;
                }

                ImportManager.Enqueue(new EnqueuedImportJobModel(folder.UserId, folder.ImportSessionId,
                                                                 folder.Id, typeof(ImportFolderJob), cancellationContext));
                folderCount++;
            }

            Logger.Debug($"Enqueued folders {folderCount} from {fileSystemItemCollection.Count(e => e.IsFolder)}, files {candidateCount} " +
                         $"from {fileSystemItemCollection.Count(e => !e.IsFolder)}");

            return candidateCount + folderCount;
        }

        /// <summary>
        /// Assigns and logs only on a real change, so repeated calls with the same state leave no
        /// trace line; SetErrorCode below follows the same rule.
        /// </summary>
        protected void SetState(FileSystemEntryEntity entity, ImportEntryState newState)
        {
            if (entity.State == newState)
            {
                return;
            }

            Logger.Trace($"Transferring state for {EntityName} {entity.Id} from {entity.State} to {newState}.");
            entity.State = newState;
        }

        protected void SetErrorCode(FileSystemEntryEntity entity, int errorCode)
        {
            if (entity.ErrorCode == errorCode)
            {
                return;
            }

            Logger.Trace($"Transferring error code for {EntityName} {entity.Id} from {entity.ErrorCode} to {errorCode}.");
            entity.ErrorCode = errorCode;
        }
    }
}
