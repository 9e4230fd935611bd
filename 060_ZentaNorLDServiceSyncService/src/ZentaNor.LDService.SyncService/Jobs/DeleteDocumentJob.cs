/*
 * Hangfire job on the synchronization queue that removes a stored document's version and
 * attachment files and then its database record. It first loads the document with its versions and
 * attachments in a no-tracking context. It returns early if the document is gone or has been
 * modified past the requested number. It then deletes each file through the base helper and
 * removes the record in a second context.
 */
using System;
using System.Data.Entity;
using System.Linq;
using EnsureThat;
using Hangfire;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Exceptions;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Common.Models;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Properties;
using NLog;

namespace ZentaNor.LDService.SyncService.Jobs
{
    [DisableConcurrentResourceExecution("Document:{0}:{1}", 1)]
    internal sealed class DeleteDocumentJob : BaseServiceJob
    {
        private readonly IFileSystem fileSystem;

        public DeleteDocumentJob(
            [NotNull] IStorageContextFactory contextFactory,
            [NotNull] IBackgroundJobClient backgroundJobClient,
            [NotNull] IFileSystem fileSystem,
            [NotNull] ILoggerProvider loggerProvider)
            : base(contextFactory, backgroundJobClient, loggerProvider)
        {
            EnsureArg.IsNotNull(fileSystem);
            this.fileSystem = fileSystem;
        }

        [Queue("synchronization")]
        [DisplayNameResource(nameof(Resource.DeleteDocumentJobDisplayName))]
        [Obsolete("Use method with logIfDocumentNotFound parameter.")]
        public void Execute([NotNullOrWhiteSpace] string documentId, [NotNullOrWhiteSpace] string cabinetId, long modificationNumber, IJobCancellationToken cancellationToken)
        {
            // Forwards with logIfDocumentNotFound set to true, so a missing document is logged at
            // Info.
            Execute(documentId, cabinetId, modificationNumber, true, cancellationToken);
        }

        [Queue("synchronization")]
        [DisplayNameResource(nameof(Resource.DeleteDocumentJobDisplayName))]
        public void Execute([NotNullOrWhiteSpace] string documentId, [NotNullOrWhiteSpace] string cabinetId, long modificationNumber, bool logIfDocumentNotFound, IJobCancellationToken cancellationToken)
        {
            EnsureArg.IsNotNullOrWhiteSpace(documentId);
            EnsureArg.IsNotNullOrWhiteSpace(cabinetId);
            // The modification number must be zero or greater. It is compared with the stored one
            // to detect later changes.
            EnsureArg.IsGte(modificationNumber, 0L);

            string jobName = string.Format(Resource.DeleteDocumentSyncModeDisplayName, documentId, modificationNumber);
            Logger.Log(cabinetId, documentId, LogLevel.Debug, string.Format(Resource.JobStartedLogMessage, jobName));
            Document document;

            using (LdServiceStorageDbContext dbContext = StorageContextFactory.GetStorageContext())
            {
                // Versions and attachments are included eagerly because this context is disposed
                // before they are enumerated.
                document = dbContext.Documents.AsNoTracking().Include(d => d.Versions).Include(d => d.Attachments).SingleOrDefault(documentId, cabinetId);
            }

            if (document == null)
            {
                // The flag only chooses the log level; a missing document always ends the job
                // quietly.
                var logLevel = logIfDocumentNotFound ? LogLevel.Info : LogLevel.Debug;
                Logger.Log(cabinetId, documentId, logLevel, string.Format(Resource.TriedToDeleteDocumentButDocumentNotFound, documentId));
                return;
            }

            // A stored number above the requested one means the document changed after this
            // deletion was queued. Example: requested 5, stored 7 cancels; stored 5 proceeds.
            if (document.ModificationNumber > modificationNumber)
            {
                Logger.Log(
                    cabinetId,
                    documentId,
                    LogLevel.Debug,
                    string.Format(Resource.JobWasCanceled, jobName, document.ModificationNumber));
                return;
            }

            foreach (DocumentVersion documentVersion in document.Versions)
            {
                // Cancellation is checked before each file. A cancelled run can leave some files
                // deleted while the record remains. Delete failures are logged by the helper and
                // do not stop the record removal.
                cancellationToken.ThrowIfCancellationRequested();
                DeleteFileSafe(documentVersion.FilePath, document, fileSystem);
            }

            foreach (DocumentAttachment documentAttachment in document.Attachments)
            {
                cancellationToken.ThrowIfCancellationRequested();
                DeleteFileSafe(documentAttachment.FilePath, document, fileSystem);
            }

            using (LdServiceStorageDbContext dbContext = StorageContextFactory.GetStorageContext())
            {
                // The entity came from a disposed no-tracking context, so it must be attached to
                // this context before Remove can mark it deleted.
                dbContext.Documents.Attach(document);
                dbContext.Documents.Remove(document);
                dbContext.SaveChanges();
            }

            Logger.Log(cabinetId, documentId, LogLevel.Info, string.Format(Resource.JobFinishedLogMessage, jobName));
        }
    }
}
