/*
 * Keeps the local database records and stored files for one document's attachments in line with
 * the attachment list held on the server for that document. Execute loads the document together
 * with its cabinet and attachments, then fetches the remote attachment list. It removes local
 * attachments whose type is absent from that list, then updates or creates one record per remote
 * attachment. When the cabinet filter allows content, each attachment is downloaded to a temp file
 * and moved to its final path first. SynchronizeMetadataOnly runs only the metadata half, using an
 * attachment list the caller passes in. Attachments are matched by AttachmentType, and every
 * database write opens its own context and re-attaches the detached document.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using Hangfire;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Dashboard;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Properties;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;
using NLog;
using RestDocumentAttachment = ZentaNor.Rest.Contracts.Models.V2.DocumentAttachment;

namespace ZentaNor.LDService.SyncService.Jobs
{
    [DisableConcurrentResourceExecution(
        "Attachment:{0}:{1}", 1)]
    internal sealed class SynchronizeAttachmentsJob : BaseServiceJob
    {
        private readonly IStorageLocation storageLocation;
        private readonly IFileSystem fileSystem;
        /// <summary>
        /// Gives the per-cabinet client used both to list attachments and to read their content.
        /// </summary>
        private readonly IOperationalDradaZosFactory clientsFactory;
        private readonly ISynchronizationFilter synchronizationFilter;
        private readonly IServiceSettingsManager serviceSettingsManager;

        public SynchronizeAttachmentsJob([NotNull] IStorageContextFactory contextFactory, [NotNull] IBackgroundJobClient backgroundJobClient, [NotNull] ILoggerProvider loggerProvider, [NotNull] IStorageLocation storageLocation, [NotNull] IFileSystem fileSystem, [NotNull] IOperationalDradaZosFactory clientsFactory, [NotNull] ISynchronizationFilter synchronizationFilter, [NotNull] IServiceSettingsManager serviceSettingsManager)
            : base(contextFactory, backgroundJobClient, loggerProvider)
        {
            // Base-class arguments are passed to the base constructor; only the job-specific
            // dependencies are checked here.
            EnsureThat.EnsureArg.IsNotNull(storageLocation);
            EnsureThat.EnsureArg.IsNotNull(fileSystem);
            EnsureThat.EnsureArg.IsNotNull(clientsFactory);
            EnsureThat.EnsureArg.IsNotNull(synchronizationFilter);
            EnsureThat.EnsureArg.IsNotNull(serviceSettingsManager);

            this.storageLocation = storageLocation;
            this.fileSystem = fileSystem;
            this.clientsFactory = clientsFactory;
            this.synchronizationFilter = synchronizationFilter;
            this.serviceSettingsManager = serviceSettingsManager;
        }

        [Queue("synchronization")]
        [DisplayNameResource(nameof(Resource.SynchronizeDocumentAttachmentsJobDisplayName))]
        public void Execute([NotNullOrWhiteSpace] string documentId, [NotNullOrWhiteSpace] string cabinetId, IJobCancellationToken cancellationToken)
        {
            EnsureThat.Ensure.String.IsNotNullOrWhiteSpace(documentId, nameof(documentId));
            EnsureThat.Ensure.String.IsNotNullOrWhiteSpace(cabinetId, nameof(cabinetId));

            // jobName is used only in the start and finish debug messages.
            var jobName = string.Format(Resource.SynchronizeDocumentAttachmentsJobDisplayName, documentId);
            Logger.Log(cabinetId, documentId, LogLevel.Debug, string.Format(Resource.JobStartedLogMessage, jobName));

            // The filter model is read once and reused both for the eager-load choice and for each
            // attachment's download decision.
            var filterModel = GetFilterForCabinet(cabinetId, serviceSettingsManager);

            Document document;
            using (var context = StorageContextFactory.GetStorageContext())
            {
                var query = context.Documents
                    .Include(d => d.Cabinet)
                    .Include(d => d.Attachments);

                // Custom profile attributes and their definitions are eagerly loaded only when
                // content will be downloaded; the context is disposed right after the query, so
                // only included navigations are available later.
                if (this.synchronizationFilter.ShouldSynchronizeAttachments(filterModel))
                {
                    query = query.Include(d => d.CustomProfileAttributes.Select(attr => attr.Definition));
                }

                // A null result means no matching document; the entity is detached once the using
                // block ends, and later writes re-attach it.
                document = query.SingleOrDefault(documentId, cabinetId);
            }

            if (document == null)
            {
                Logger.Log(cabinetId, documentId, LogLevel.Warn, Resource.UnableToFindTheDocumentInTheDatabaseToSynchronizeAttachments);
                return;
            }

            // When the cabinet check fails the job returns without touching anything.
            if (!CanPerformSyncActionsWith(document.Cabinet, cabinetId, documentId)) return;

            // A document without a Name is treated as having no remote attachments, so every local
            // attachment file and record is removed.
            if (document.Name == null)
            {
                DeleteNotExistingAttachments(document, Enumerable.Empty<NdAttachment>());
                return;
            }

            // Cancellation is checked before each remote call and before each attachment, so an
            // abort never starts new work.
            cancellationToken.ThrowIfCancellationRequested();

            var client = this.clientsFactory.GetOperationalDradaZoForCabinet(document.Cabinet);
            cancellationToken.ThrowIfCancellationRequested();
            // A null result is replaced by an empty array; the deletion step below then treats
            // every local attachment as no longer present.
            var attachments = client.GetAttachments(document.EnvelopeId, cancellationToken.ShutdownToken)
                .ToResultOrExceptionWithLog(Logger, cabinetId, documentId, Resource.UnableToGetDocumentAttachmentsList) ?? Array.Empty<NdAttachment>();

            // Stale types are removed before the loop, so the loop only sees types that exist
            // remotely.
            DeleteNotExistingAttachments(document, attachments);

            foreach (var attachment in attachments)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var isNewAttachment = false;

                var attachmentType = attachment.AttachmentType;

                // SingleOrDefault throws if two local attachments share a type, so at most one
                // attachment per type is expected.
                var documentAttachment = document.Attachments.SingleOrDefault(x => x.AttachmentType == attachmentType);

                if (documentAttachment == null)
                {
                    documentAttachment = new DocumentAttachment();
                    isNewAttachment = true;
                }

                // Metadata-only path: passing a null path makes UpdateAttachmentInDb delete any
                // existing file and clear the stored path, size and write time.
                if (!this.synchronizationFilter.ShouldSynchronizeAttachments(filterModel))
                {
                    UpdateAttachmentInDb(document, documentAttachment, attachment, null, isNewAttachment);
                    Logger.Log(cabinetId, documentId, LogLevel.Debug, string.Format(Resource.CanceledDownloadContentForAttachment, attachmentType));
                    continue;
                }

                string downloadedTmpFilePath;
                try
                {
                    // Any failure other than PathTooLongException propagates and ends the job;
                    // DownloadContent has already removed its temp file in that case.
                    downloadedTmpFilePath = DownloadContent(client, document, attachment.Id);
                }
                catch (PathTooLongException ex)
                {
                    // if download failed save document record in db as-is
                    UpdateAttachmentInDb(document, documentAttachment, attachment, null, isNewAttachment);
                    Logger.Log(cabinetId, documentId, LogLevel.Error, ex, string.Format(Resource.DownloadAttachmentContentJobFailToStoreContent, attachmentType));
                    continue;
                }

                string movedDestFilePath = null;
                try
                {
                    // The temp file, the attachment's current path and a callback that builds a
                    // target path from an index are handed to MoveFileContent, which returns the
                    // final path.
                    movedDestFilePath = MoveFileContent(downloadedTmpFilePath, documentAttachment.FilePath, document, this.fileSystem,
                        (index) => this.storageLocation.GetFullFilePath(document, attachment, index));

                    // update attachment fields in db
                    UpdateAttachmentInDb(document, documentAttachment, attachment, movedDestFilePath, isNewAttachment);
                    Logger.Log(cabinetId, documentId, LogLevel.Info, string.Format(Resource.AttachmentContentWasSynchronizedFromServer, attachmentType));
                }
                catch (PathTooLongException ex) // long attachment may throw this exception here again
                {
                    // The move hit a path-length limit, so the record points at the temp file to
                    // keep the downloaded content reachable.
                    UpdateAttachmentInDb(document, documentAttachment, attachment, downloadedTmpFilePath, isNewAttachment);
                    Logger.Log(cabinetId, documentId, LogLevel.Warn, ex, string.Format(Resource.AttachmentNameIsTooLongButTmpFileIsStored, attachmentType, downloadedTmpFilePath));
                }
                catch (Exception e) when (movedDestFilePath == null)
                {
                    UpdateAttachmentInDb(document, documentAttachment, attachment, downloadedTmpFilePath, isNewAttachment);
                    Logger.Log(cabinetId, documentId, LogLevel.Warn, e, string.Format(Resource.AttachmentContentMoveFailed, attachmentType, downloadedTmpFilePath));
                }
                catch // rethrow
                {
                    // The move had already succeeded, so the moved file is deleted before
                    // rethrowing to avoid a file with no record.
                    DeleteFileSafe(movedDestFilePath, document, this.fileSystem);
                    throw;
                }
            }

            // For example, three remote attachments log an Info summary with count 3, while an
            // empty list only logs the debug finish message.
            if (attachments.Any())
            {
                Logger.Log(cabinetId, documentId, LogLevel.Info, string.Format(Resource.DocumentAttachementsWereSynchronizedFromServer, attachments.Length, documentId));
            }
            else
            {
                Logger.Log(cabinetId, documentId, LogLevel.Debug, string.Format(Resource.JobFinishedLogMessage, jobName));
            }
        }

        /// <summary>
        /// Needs a document whose Attachments collection is already loaded, and makes no remote
        /// call; documentId and cabinetId are only validated and used in log entries.
        /// </summary>
        public void SynchronizeMetadataOnly([NotNullOrWhiteSpace] string documentId, [NotNullOrWhiteSpace] string cabinetId,
            [NotNull] Document document, [NotNull] IList<RestDocumentAttachment> documentAttachments, IJobCancellationToken cancellationToken)
        {
            EnsureThat.Ensure.Any.IsNotNull(documentAttachments, nameof(documentAttachments));
            EnsureThat.Ensure.Any.IsNotNull(document, nameof(document));
            EnsureThat.Ensure.String.IsNotNullOrWhiteSpace(documentId, nameof(documentId));
            EnsureThat.Ensure.String.IsNotNullOrWhiteSpace(cabinetId, nameof(cabinetId));

            var filterModel = GetFilterForCabinet(cabinetId, serviceSettingsManager);
            // Content downloads are only possible in Execute, so a cabinet whose filter requires
            // content is rejected here.
            if (this.synchronizationFilter.ShouldSynchronizeAttachments(filterModel))
            {
                throw new NotSupportedException("Method cannot synchronize content.");
            }

            if (document.Name == null)
            {
                DeleteNotExistingAttachments(document, Enumerable.Empty<NdAttachment>());
                return;
            }

            // The REST models are copied into NdAttachment (Type to AttachmentType, Ext to
            // Extension) so the same helpers as in Execute can be reused.
            var attachments = new List<NdAttachment>();
            foreach (var attachment in documentAttachments)
            {
                attachments.Add(new NdAttachment()
                {
                    Id = attachment.Id,
                    AttachmentType = attachment.Type,
                    Description = attachment.Description,
                    Extension = attachment.Ext,
                    Name = attachment.Name
                });
            }

            DeleteNotExistingAttachments(document, attachments);

            foreach (var attachment in attachments)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var isNewAttachment = false;

                var attachmentType = attachment.AttachmentType;

                var documentAttachment = document.Attachments.SingleOrDefault(x => x.AttachmentType == attachmentType);

                if (documentAttachment == null)
                {
                    documentAttachment = new DocumentAttachment();
                    isNewAttachment = true;
                }

                UpdateAttachmentInDb(document, documentAttachment, attachment, null, isNewAttachment);
                // Logs the same skipped-download message as the metadata-only path in Execute.
                Logger.Log(cabinetId, documentId, LogLevel.Debug, string.Format(Resource.CanceledDownloadContentForAttachment, attachmentType));
            }
        }

        /// <summary>
        /// Removes every local attachment whose type is absent from the given list, deleting files
        /// first and then records. Example: local types A, B, C and remote A, C remove only B. An
        /// empty list removes all of them.
        /// </summary>
        private void DeleteNotExistingAttachments(Document document, IEnumerable<NdAttachment> attachments)
        {
            var types = attachments.Select(x => x.AttachmentType);

            // ToList materialises the selection so the same set is used both for file deletion and
            // for record removal.
            var documentAttachments = document.Attachments.Where(x => !types.Contains(x.AttachmentType)).ToList();

            foreach (var documentAttachment in documentAttachments)
            {
                DeleteFileSafe(documentAttachment.FilePath, document, this.fileSystem);
            }

            using (var context = StorageContextFactory.GetStorageContext())
            {
                foreach (var attachmentToRemove in documentAttachments)
                {
                    // The records came from a disposed context; they must be attached to this one
                    // before RemoveRange can mark them deleted.
                    context.DocumentAttachments.Attach(attachmentToRemove);
                }

                context.DocumentAttachments.RemoveRange(documentAttachments);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// A non-null filePath stores that file's size and last write time; null clears content,
        /// storing size 0 and DateTime.MinValue after deleting the previous file.
        /// </summary>
        private void UpdateAttachmentInDb(Document document, DocumentAttachment attachment, NdAttachment restAttachment, string filePath, bool isNewAttachment)
        {
            if (filePath == null)
            {
                DeleteFileSafe(attachment.FilePath, document, this.fileSystem);
            }

            var filesize = filePath == null ? 0 : this.fileSystem.GetLength(filePath);

            using (var context = StorageContextFactory.GetStorageContext())
            {
                // Attaching the detached document brings its graph into this context, so changes
                // made below are picked up by change detection at SaveChanges.
                context.Documents.Attach(document);

                attachment.UpdateFromRest(restAttachment);
                if (isNewAttachment)
                {
                    // A new attachment is added to the tracked document's collection after the
                    // attach, so SaveChanges inserts it rather than updating it.
                    document.Attachments.Add(attachment);
                }
                attachment.FilePath = filePath;
                attachment.FileSize = filesize;
                attachment.FileLastWriteTimeUtc = filePath == null ?
                    DateTime.MinValue : this.fileSystem.GetLastWriteTimeUtc(filePath);

                context.SaveChanges();
            }
        }

        /// <summary>
        /// Streams one attachment into a temp file created for the document and returns that file's
        /// path; the stream is disposed on return, while the file stays on disk.
        /// </summary>
        private string DownloadContent(IOperationalDradaZoAdapter dradaZo, Document document, string attachmentId)
        {
            using (var tmpFile = this.storageLocation.CreateTempFileStream(document))
            {
                try
                {
                    dradaZo.ReadAttachment(document.EnvelopeId, attachmentId, tmpFile)
                        .ThrowException(); // throw exception if failed
                    return tmpFile.Name;
                }
                catch
                {
                    // The stream is closed before deletion so the file is no longer held open when
                    // DeleteFileSafe removes it.
                    tmpFile.Close();
                    DeleteFileSafe(tmpFile.Name, document, this.fileSystem);
                    throw;
                }
            }
        }
    }
}
