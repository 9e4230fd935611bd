namespace ZentaNor.DocumentImport.Helpers
{
    using EnsureThat;
    using NLog;
    using ZentaNor.DocumentImport.Contracts.Interfaces;
    using ZentaNor.DocumentImport.DAL.Models;
    using ZentaNor.DocumentImport.DAL.Models.Enumerations;
    using ZentaNor.DocumentImport.Exceptions;
    using ZentaNor.DocumentImport.Extensions;
    using ZentaNor.DocumentImport.Interfaces;
    using ZentaNor.DocumentImport.Models;
    using ZentaNor.Rest.Contracts.Enums.V2;
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Helper class contains methods and methods for document cleanup.
    /// </summary>
    internal class DocumentCleanupHelper : IDocumentCleanupHelper
    {
        /// <summary>
        /// An instance of <see cref="IDocumentImportStorageService"/> interface to get files and envelopes info on.
        /// </summary>
        private readonly IDocumentImportStorageService storageService;

        /// <summary>
        /// An instance of <see cref="IDocumentImportRestApiService"/> interface to invoke DELETE/PURGE envelope operations.
        /// </summary>
        private readonly IDocumentImportRestApiService restApiService;

        /// <summary>
        /// Logger for detailed session log.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// If true, purge strategy will be used. Otherwise - delete strategy.
        /// </summary>
        private bool usePurge = true;

        /// <summary>
        /// This object is used as second parameter in lock statement to synchronize read/write critical section execution.
        /// </summary>
        private object syncObject = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentCleanupHelper"/> class.
        /// </summary>
        /// <param name="storageService">An instance of <see cref="IDocumentImportStorageService"/> interface to get files and envelopes info on.</param>
        /// <param name="restApiService">An instance of <see cref="IDocumentImportRestApiService"/> interface to get envelopes info.</param>
        /// <param name="logger">Logger for detailed session log.</param>
        public DocumentCleanupHelper(IDocumentImportStorageService storageService, IDocumentImportRestApiService restApiService, ILogger logger)
        {
            // Each dependency is checked once here, so the fields are never null afterwards. A
            // null argument throws ArgumentNullException.
            this.storageService = Ensure.Any.IsNotNull(storageService, nameof(storageService));
            this.restApiService = Ensure.Any.IsNotNull(restApiService, nameof(restApiService));
            this.logger = Ensure.Any.IsNotNull(logger, nameof(logger));
        }

        /// <summary>
        /// Determines envelope remove method.
        /// </summary>
        /// <param name="cabinetId">Id of the cabinet.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>A task that represents the asynchronous operation <see cref="DetermineEnvelopeRemoveMethodAsync"/>.</returns>
        /// <exception cref="ArgumentException"><paramref name="cabinetId"/> is <see langword="null" /> or <see cref="string.Empty"/>.</exception>
        /// <exception cref="OperationCanceledException">The task has been canceled.</exception>
        /// <exception cref="ZentaNor.DocumentImport.Exceptions.NDApiException"><see cref="ZentaNor.DocumentImport.Exceptions.NDApiException"/> occurs when the server responds with an error.</exception>
        public async Task DetermineEnvelopeRemoveMethodAsync(string cabinetId, CancellationToken cancellationToken)
        {
            // fix for CA2208
            Ensure.String.IsNotNullOrEmpty(cabinetId, nameof(cabinetId));

            this.logger.Trace($"Determining document removal method for cabinet {cabinetId}");

            // The cabinet must be among the user's memberships and its Guid must match exactly,
            // since == on strings is ordinal and case-sensitive. Otherwise FirstOrDefault yields
            // null and the flag checks below throw NullReferenceException.
            var cabinetInfo = (await this.restApiService.GetUserMembershipAsync(cancellationToken).ConfigureAwait(false))
                .Repositories.SelectMany(x => x.Cabinets).FirstOrDefault(x => x.Guid == cabinetId);

            lock (this.syncObject)
            {
                // Purge is chosen when the user is a full cabinet admin, or when the cabinet does
                // not restrict purge to admins. Delete is chosen only for a user who is not a full
                // admin in a cabinet with DeleteAdminOnly set.
                this.usePurge = cabinetInfo.IsUesrFullCabinetAdmin() || !cabinetInfo.PurgeRestrictedToCabinetAdmins();
            }

            this.logger.Trace($"Document removal method is {(this.usePurge ? "purge" : "delete")}");
        }

        /// <summary>
        /// Removes document or document family.
        /// </summary>
        /// <param name="document">The document to remove.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        public async Task<DocumentRemovalResult> RemoveDocumentAsync(FileSystemEntryEntity document, CancellationToken cancellationToken)
        {
            // fix for CA2208
            Ensure.Any.IsNotNull(document, nameof(document));

            // The result captures the ids before removal, because document.EnvelopeId is cleared
            // on success. The success log therefore reads EnvelopeId from removalResult.
            var removalResult = new DocumentRemovalResult
            {
                DateUtc = DateTime.UtcNow,
                LocalPath = document.Path,
                DocumentId = document.DocumentId,
                EnvelopeId = document.EnvelopeId,
                NdName = document.SanitizedName
            };

            try
            {
                this.logger.Trace($"Trying to remove document {document.EnvelopeId} ({document.DocumentId})");

                // usePurge starts as true, so removals made before
                // DetermineEnvelopeRemoveMethodAsync completes use purge.
                if (this.usePurge)
                {
                    // The method is recorded before the call so a failed attempt still reports
                    // which method was tried.
                    removalResult.RemoveActionMethod = "purge";
                    await this.PurgeDocumentAsync(document, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    removalResult.RemoveActionMethod = "delete";
                    await this.DeleteDocumentAsync(document, cancellationToken).ConfigureAwait(false);
                }

                // The entity is reset only after the REST call returns without throwing. On
                // failure EnvelopeId, IsEnvelopeCreated and State keep their previous values, and
                // the finally block saves them unchanged.
                document.EnvelopeId = null;
                document.IsEnvelopeCreated = false;
                // Completed is one of StateSets.ImportEntryFinalStates.
                document.State = ImportEntryState.Completed;

                this.logger.Trace($"Document {removalResult.EnvelopeId} ({document.DocumentId}) has been removed.");
            }
            catch (Exception ex)
            {
                // state needs to be updated to perform complete file chain in case of file change
                this.logger.Debug(ex, $"Document {document.Id} {document.EnvelopeId} cannot be removed: {ex.Message}");

                // Every exception, including OperationCanceledException, is captured rather than
                // rethrown. Callers must inspect removalResult.Exception to learn whether removal
                // failed.
                removalResult.Exception = ex;
            }
            finally
            {
                // if the session is canceled there is no need to cancel UpdateAsync
                if (!await this.storageService.UpdateAsync(document, CancellationToken.None).ConfigureAwait(false))
                {
                    // This throws from finally, so a failed save propagates even when the removal
                    // itself succeeded, and the result is not returned.
                    throw new EntityInvalidOperationException($"Failed to update the document {document.Id} is missing in the database.");
                }

                this.logger.Trace($"Document {document.Id} removed state saved to the database.");
            }

            // The result is returned for both outcomes, and Exception is null only on success.
            return removalResult;
        }

        /// <summary>
        /// Deletes document.
        /// </summary>
        /// <param name="document">The document to remove.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>A task that represents the asynchronous operation <see cref="RemoveDocumentAsync"/>.</returns>
        private async Task DeleteDocumentAsync(FileSystemEntryEntity document, CancellationToken cancellationToken)
        {
            // State is logged before the call, while the entity still holds its pre-removal
            // values.
            this.logger.Trace($"Deleting document {document.Id} {document.EnvelopeId} in state {document.State}.");

            // Any failure from the REST call propagates to RemoveDocumentAsync, which records it
            // in the result.
            await this.restApiService.DeleteDocumentAsync(document.EnvelopeId, cancellationToken).ConfigureAwait(false);

            this.logger.Trace($"Document {document.Id} {document.EnvelopeId} is deleted.");
        }

        /// <summary>
        /// Purges document.
        /// </summary>
        /// <param name="document">The document to remove.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>A task that represents the asynchronous operation <see cref="RemoveDocumentAsync"/>.</returns>
        private async Task PurgeDocumentAsync(FileSystemEntryEntity document, CancellationToken cancellationToken)
        {
            this.logger.Trace($"Purging document {document.Id} {document.EnvelopeId} in state {document.State}.");

            // Any failure from the REST call propagates to RemoveDocumentAsync, which records it
            // in the result.
            await this.restApiService.PurgeDocumentAsync(document.EnvelopeId, cancellationToken).ConfigureAwait(false);

            this.logger.Trace($"Document {document.Id} {document.EnvelopeId} is purged.");
        }
    }
}
