/*
 * Handles a retry request for a single document by deciding what to enqueue next rather than
 * importing it directly. It rejects folders and documents whose manual retry count is used up, and
 * these exceptions are turned into errors by ImportJobBase. It then walks up the parent chain to
 * the highest ancestor still lacking an envelope. If that ancestor is the document itself, the
 * document goes to ImportDocumentJob. Otherwise a RetryParentFolderJob is queued for the ancestor,
 * carrying this job as its continuation.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.DocumentImport.Configuration;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.Exceptions;
using ZentaNor.DocumentImport.Extensions;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.DocumentImport.Models;
using NLog;

namespace ZentaNor.DocumentImport.Jobs
{
    internal class RetryImportDocumentJob : ImportJobBase
    {
        protected override string EntityName => "document";
        /// <summary>
        /// Manual retries must not consume regular upload attempts, so the base class skips
        /// incrementing entity.Attempt.
        /// </summary>
        protected override bool ShouldIncreaseUploadAttemptsCounter => false;

        public RetryImportDocumentJob(JobsConfiguration jobsConfiguration, IDocumentImportStorageService storageService,
                                      IImportManager importManager, ILogger logger, IDocumentImportEventManager eventManager)
            : base (jobsConfiguration, storageService, importManager, logger, eventManager)
        { }

        protected override async Task<IEntity> GetEntityAsync(string userId, Guid entryId, CancellationToken cancellationToken)
        {
            return await StorageService.GetEntityAsync(userId, entryId, cancellationToken).ConfigureAwait(false);
        }

        protected override async Task<bool> UpdateEntityAsync(IEntity entity, CancellationToken cancellationToken)
        {
            return await StorageService.UpdateAsync((FileSystemEntryEntity)entity, cancellationToken).ConfigureAwait(false);
        }

        protected override async Task ExecuteAsync(IEntity entity, EnqueuedImportJobModel jobModel, JobCancellationContext cancellationContext)
        {
            var document = (FileSystemEntryEntity)entity;

            // The base class records this as an error without changing state or retrying.
            if (document.IsFolder)
            {
                throw new EntityInvalidOperationException($"Entity {document.Id} is a folder.");
            }

            // Uses >=, so with ManualRetryAttempts = 3, counts 0 to 2 go on and 3 stops. The base
            // maps this exception to RetriesExhausted, never retries it, and keeps the manual
            // counter unreset.
            if (document.ManualRetryInfo.Attempt >= Configuration.ManualRetryAttempts)
            {
                throw new RetriesExhaustedException(document.Errors.LastOrDefault()?.Message);
            }

            Logger.Trace($"Retry importing document {document.Id}.");

            var topFailedItem = await GetTopFailedItem(document, cancellationContext.Token).ConfigureAwait(false);

            // A different top item means ancestors still need envelopes, so the folder job runs
            // first and holds this job as ContinuationJob. IsManualRetry is carried into whichever
            // job is queued.
            if (topFailedItem.Id != document.Id)
            {
                Logger.Trace($"Retrying to create parent folder {topFailedItem.Id} {topFailedItem.Path}.");
                ImportManager.Enqueue(new EnqueuedImportJobModel(topFailedItem.UserId, topFailedItem.ImportSessionId, topFailedItem.Id,
                                                                     typeof(RetryParentFolderJob), cancellationContext)
                    {
                        ContinuationJob = jobModel,
                        IsManualRetry = jobModel.IsManualRetry
                    });
            }
            else
            {
                ImportManager.Enqueue(new EnqueuedImportJobModel(topFailedItem.UserId, topFailedItem.ImportSessionId,
                                                                 topFailedItem.Id, typeof(ImportDocumentJob), cancellationContext)
                    {
                        IsManualRetry = jobModel.IsManualRetry
                    });
            }
        }

        private async Task<FileSystemEntryEntity> GetParentAsync(FileSystemEntryEntity item, CancellationToken cancellationToken)
        {
            // A missing ParentId yields null, which ends the climb in GetTopFailedItem.
            return item.ParentId.HasValue
                ? await StorageService.GetEntityAsync(item.UserId, item.ParentId.Value, cancellationToken)
                : null;
        }

        /// <summary>
        /// Example: document D, parent F1 without an envelope, and F1's parent F2 with one gives
        /// F1. If D's parent has an envelope or D has no parent, the result is D. A cancelled token
        /// stops the climb at the highest item reached so far.
        /// </summary>
        private async Task<FileSystemEntryEntity> GetTopFailedItem(FileSystemEntryEntity item, CancellationToken cancellationToken)
        {
            var current = item;

            do
            {
                var parent = await GetParentAsync(current, cancellationToken);

                if (parent == null || parent.HasEnvelope())
                {
                    break;
                }

                current = parent;
            }
            while (!cancellationToken.IsCancellationRequested);

            return current;
        }
    }
}
