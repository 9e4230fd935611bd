/*
 * Keeps one document version's local content file and its database row in step with the remote
 * server, as a Hangfire background job. The document and its cabinet are read from local storage,
 * version info is fetched through a client built for that cabinet, and then one of three things
 * happens. An up-to-date local file is kept and moved into place, fresh content is downloaded to a
 * temp file and moved to its final path, or the local file is cleared when the synchronization
 * filter forbids download. Each database step opens its own short-lived context, so entities
 * loaded by an earlier step are re-attached before saving. Failed downloads and failed saves
 * delete the file that the failed step produced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Hangfire;
using ZentaNor.LDService.SyncService.Infrastructure.Interfaces;
using ZentaNor.LDService.SyncService.Infrastructure.Extensions;
using EnsureThat;
using ZentaNor.LDService.Common;
using ZentaNor.LDService.Common.Annotations;
using ZentaNor.LDService.Common.Logger;
using ZentaNor.LDService.Persistence;
using ZentaNor.LDService.Persistence.LdServiceStorageContext;
using ZentaNor.Rest.Client;
using ZentaNor.Rest.Client.DTO;
using NLog;
using ZentaNor.LDService.Persistence.LdServiceStorageContext.Models;
using ZentaNor.LDService.SyncService.Dashboard;
using System.Data.Entity;
using System.Data.Entity.Validation;
using ZentaNor.LDService.Common.Exceptions;
using ZentaNor.LDService.SyncService.JobFilters;
using ZentaNor.LDService.SyncService.Properties;

namespace ZentaNor.LDService.SyncService.Jobs
{
    /// <summary>
    /// Both public Execute overloads take documentId, versionNumber and cabinetId as their first
    /// three parameters, in that order. This keeps the jobs they schedule lined up on the same
    /// argument positions. The private overload reorders its parameters but is only called from
    /// these two.
    /// </summary>
    [DisableConcurrentResourceExecution("Content:{0}:{1}:{2}", 1)]
    [DisableAutomaticRetry(typeof(AuthenticationException),
        typeof(DetachedCabinetException), typeof(PathTooLongException), typeof(DbEntityValidationException))]
    internal sealed class DownloadVersionContentJob : BaseServiceJob
    {
        /// <summary>
        /// Supplies both the temp stream a download is written into and the full final path a
        /// content file is moved to.
        /// </summary>
        private readonly IStorageLocation storageLocation;
        /// <summary>
        /// Used for existence checks, file length and last-write times, and passed to the base
        /// helpers that move and delete files.
        /// </summary>
        private readonly IFileSystem fileSystem;
        /// <summary>
        /// Asked once per run for a remote client bound to the document's cabinet.
        /// </summary>
        private readonly IOperationalDradaZosFactory clientsFactory;
        /// <summary>
        /// Answers two separate questions: whether the version's store location may be synced, and
        /// whether its content may be downloaded.
        /// </summary>
        private readonly ISynchronizationFilter synchronizationFilter;
        private readonly IServiceSettingsManager serviceSettingsManager;

        public DownloadVersionContentJob(
            [NotNull] IStorageContextFactory contextFactory,
            [NotNull] IBackgroundJobClient backgroundJobClient,
            [NotNull] IStorageLocation storageLocation,
            [NotNull] IFileSystem fileSystem,
            [NotNull] IOperationalDradaZosFactory clientsFactory,
            [NotNull] ISynchronizationFilter synchronizationFilter,
            [NotNull] IServiceSettingsManager serviceSettingsManager,
            [NotNull] ILoggerProvider loggerProvider)
            : base(contextFactory, backgroundJobClient, loggerProvider)
        {
            // Only the dependencies this class keeps are checked here; the remaining three go to
            // the base constructor.
            Ensure.That(fileSystem, nameof(fileSystem)).IsNotNull();
            Ensure.That(clientsFactory, nameof(clientsFactory)).IsNotNull();
            Ensure.That(storageLocation, nameof(storageLocation)).IsNotNull();
            Ensure.That(synchronizationFilter, nameof(synchronizationFilter)).IsNotNull();
            Ensure.That(serviceSettingsManager, nameof(serviceSettingsManager)).IsNotNull();

            this.fileSystem = fileSystem;
            this.clientsFactory = clientsFactory;
            this.storageLocation = storageLocation;
            this.synchronizationFilter = synchronizationFilter;
            this.serviceSettingsManager = serviceSettingsManager;
        }
        
        [Queue("synchronization")]
        [DisplayNameResource(nameof(Resource.DownloadVersionContentJobDisplayName))]
        public void Execute(
            [NotNullOrWhiteSpace] string documentId,
            int versionNumber,
            [NotNullOrWhiteSpace] string cabinetId,
            string versionLabel,
            IJobCancellationToken cancellationToken)
        {
            // Reorders the arguments into the private signature, which leads with cabinetId.
            this.Execute(cabinetId, documentId, versionLabel, versionNumber, cancellationToken);
        }

        [Queue("synchronization")]
        [DisplayNameResource(nameof(Resource.DownloadVersionContentJobDisplayName))]
        [Obsolete("Use method with version label.")]
        public void Execute(
            [NotNullOrWhiteSpace] string documentId,
            int versionNumber,
            [NotNullOrWhiteSpace] string cabinetId,
            IJobCancellationToken cancellationToken)
        {
            // Passes a null label, so the private Execute falls back to the version number as the
            // label.
            this.Execute(cabinetId, documentId, null, versionNumber, cancellationToken);
        }

        private void Execute(
            [NotNullOrWhiteSpace] string cabinetId,
            [NotNullOrWhiteSpace] string documentId,
            string versionLabel,
            int versionNumber,
            IJobCancellationToken cancellationToken)
        {
            Ensure.That(documentId, nameof(documentId)).IsNotNullOrWhiteSpace();
            Ensure.That(cabinetId, nameof(cabinetId)).IsNotNullOrWhiteSpace();
            // Zero is accepted; only negative numbers fail.
            Ensure.That(versionNumber, nameof(versionNumber)).IsGte(0);

            // The label only shapes log and display text. For example, a null label with
            // versionNumber 3 becomes "3".
            if (string.IsNullOrWhiteSpace(versionLabel))
            {
                versionLabel = versionNumber.ToString();
            }

            var jobDisplayName = string.Format(
                Resource.DownloadVersionContentJobDisplayName,
                documentId,
                versionLabel);

            Logger.Log(
                cabinetId,
                documentId,
                LogLevel.Debug,
                string.Format(
                    Resource.JobStartedLogMessage,
                    jobDisplayName));

            Document dbDoc;

            // Get current version info
            using (var dbContext = this.StorageContextFactory.GetStorageContext())
            {
                // Cabinet and attribute definitions are loaded eagerly because the context is
                // disposed right after, and later steps read dbDoc.Cabinet.
                dbDoc = dbContext.Documents
                    .Include(d => d.Cabinet)
                    .Include(d => d.CustomProfileAttributes.Select(attr => attr.Definition))
                    .SingleOrDefault(documentId, cabinetId);
            }

            // A missing document is logged as a warning and the job returns normally instead of
            // throwing.
            if (dbDoc == null)
            {
                Logger.Log(cabinetId,
                    documentId,
                    LogLevel.Warn,
                    string.Format(Resource.UnableToFindTheDocumentInTheDatabaseToDownloadVersion, versionLabel));

                return;
            }

            // When the base check refuses the cabinet, the job ends without contacting the server.
            if (!CanPerformSyncActionsWith(dbDoc.Cabinet, cabinetId, documentId))
            {
                return;
            }

            // Cancellation is checked between the slow steps, so a shutdown stops the job before
            // the next remote call.
            cancellationToken.ThrowIfCancellationRequested();

            var client = this.clientsFactory.GetOperationalDradaZoForCabinet(dbDoc.Cabinet);
            cancellationToken.ThrowIfCancellationRequested();

            var carbonVersionInfo = client
                .GetVersionInfo(dbDoc.EnvelopeId, versionNumber, cancellationToken.ShutdownToken)
                .ToResultOrExceptionWithLog(Logger,
                    cabinetId,
                    documentId,
                    string.Format(Resource.UnableToGetVersionInfo, versionLabel));

            // A null result leaves the local row and file untouched.
            if (carbonVersionInfo == null)
            {
                Logger.Log(
                    cabinetId,
                    documentId,
                    LogLevel.Warn,
                    string.Format(Resource.UnableToReceiveVersionInfo, versionLabel));

                return;
            }

            var filter = GetFilterForCabinet(cabinetId, this.serviceSettingsManager);

            // This happens before any branch below calls UpdateFromRest, so every path stores the
            // cleared name and description.
            if (!this.synchronizationFilter.CanSyncFromFlexStoreLocation(filter, carbonVersionInfo.FlexStoreId))
            {
                // avoid storage of this information
                // to skip download
                carbonVersionInfo.VersionName = null;
                carbonVersionInfo.Description = null;
            }

            DocumentVersion dbVersion;

            using (var dbContext = this.StorageContextFactory.GetStorageContext())
            {
                // Get current version info
                dbVersion = dbContext.DocumentVersions.Find(
                    dbDoc.Id,
                    versionNumber);

                // The fast path needs four things. A stored row must exist, its modification time
                // must equal the remote one, its file must exist with the recorded write time, and
                // the extension must match. Here dbVersion is tracked by this context, so the save
                // below needs no attach.
                if (IsLocalVersionOlderThanExternal(dbVersion, carbonVersionInfo) &&
                    IsVersionExtensionNotChanged(dbVersion, carbonVersionInfo))
                {
                    // When download is allowed, the current file is its own source. It is moved to
                    // a freshly computed final path, so a renamed version gets a new file name.
                    if (this.synchronizationFilter.CanDownloadContent(filter, carbonVersionInfo))
                    {
                        try
                        {
                            MoveContentFile(dbVersion.FilePath, dbDoc, dbVersion, carbonVersionInfo, versionLabel);
                        }
                        catch (PathTooLongException ex)
                        {
                            // Only a warning: the row keeps its old path and metadata is still
                            // saved below.
                            Logger.Log(cabinetId, documentId, LogLevel.Warn, ex,
                                string.Format(Resource.DownloadVersionContentJobFailToMoveContent, versionLabel));
                        }
                    }
                    else
                    {
                        // Download is no longer allowed, so the kept file is removed and the row's
                        // file fields are cleared.
                        DeleteFileSafe(dbVersion.FilePath, dbDoc, this.fileSystem);
                        SetDbVersionFileInfo(null, dbVersion);
                    }

                    dbVersion.UpdateFromRest(carbonVersionInfo);
                    StorageContextSaveChanges(dbContext, dbVersion);
                    Logger.Log(cabinetId, documentId, LogLevel.Debug, string.Format(
                        Resource.VersionContentAlreadySynchronized, versionLabel));

                    return;
                }
            }

            // Reached when there is no row, the times differ, the file is gone, or the extension
            // changed. dbVersion may be null here and is detached from any context.
            if (this.synchronizationFilter.CanDownloadContent(filter, carbonVersionInfo))
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Writes the content, updates the row, and saves; a download or move failure
                // removes the temp file.
                DownloadContent(cabinetId, documentId, client, dbDoc, dbVersion, carbonVersionInfo, versionLabel);

                Logger.Log(
                    cabinetId,
                    documentId,
                    LogLevel.Info,
                    string.Format(Resource.VersionContentWasSynchronizedFromServer, versionLabel));
            }
            else
            {
                // Stores the metadata without content, deleting any file the row still points to.
                SkipDownloadContent(dbVersion, dbDoc, carbonVersionInfo);

                Logger.Log(
                    cabinetId,
                    documentId,
                    LogLevel.Debug,
                    string.Format(Resource.CanceledDownloadContentForVersion, versionLabel));
            }
        }

        /// <summary>
        /// Public entry that stores only the metadata of a version the caller already holds. The
        /// stored version always ends with no content file.
        /// </summary>
        public void UpdateMetadataOnly(
            [NotNullOrWhiteSpace] string documentId,
            int versionNumber,
            [NotNullOrWhiteSpace] string cabinetId,
            [NotNull] Document document,
            [NotNull] NdVersionInformation ndVersion,
            [NotNull] IJobCancellationToken cancellationToken)
        {
            Ensure.That(documentId, nameof(documentId)).IsNotNullOrWhiteSpace();
            Ensure.That(cabinetId, nameof(cabinetId)).IsNotNullOrWhiteSpace();
            Ensure.That(versionNumber, nameof(versionNumber)).IsGte(0);
            Ensure.That(document, nameof(document)).IsNotNull();
            Ensure.That(ndVersion, nameof(ndVersion)).IsNotNull();
            Ensure.That(cancellationToken, nameof(cancellationToken)).IsNotNull();
            // The passed document and version must describe the same document, cabinet and number
            // as the plain arguments.
            Ensure.That(document.DocumentId, nameof(document.DocumentId)).IsEqualTo(documentId);
            Ensure.That(document.CabinetId, nameof(document.CabinetId)).IsEqualTo(cabinetId);
            Ensure.That(ndVersion.Number == versionNumber, nameof(ndVersion)).IsTrue();

            DocumentVersion dbVersion;

            using (var dbContext = this.StorageContextFactory.GetStorageContext())
            {
                // May find nothing; SkipDownloadContent then creates a new row under the document.
                dbVersion = dbContext.DocumentVersions.Find(
                    document.Id,
                    ndVersion.Number);
            }

            this.SkipDownloadContent(dbVersion, document, ndVersion);
        }

        /// <summary>
        /// Runs in two steps. The content is first downloaded to a temp file, then a new context
        /// attaches the entities, applies remote metadata, moves the file and saves.
        /// </summary>
        private void DownloadContent(
            string cabinetId,
            string documentId,
            IOperationalDradaZoAdapter client,
            Document dbDoc,
            DocumentVersion dbVersionInfo,
            NdVersionInformation carbonVersionInfo,
            string versionLabel)
        {
            string path;

            try
            {
                path = this.DownloadContent(client, dbDoc, carbonVersionInfo, versionLabel);
            }
            catch (PathTooLongException ex)
            {
                Logger.Log(cabinetId, documentId, LogLevel.Error, ex,
                    string.Format(Resource.DownloadVersionContentJobFailToStoreContent, versionLabel));

                // PathTooLongException is listed in DisableAutomaticRetry on the class, so this
                // failure is logged and not retried.
                throw;
            }

            using (var dbContext = this.StorageContextFactory.GetStorageContext())
            {
                try
                {
                    dbVersionInfo = AttachDocumentOrVersion(dbContext, dbVersionInfo, dbDoc);
                    dbVersionInfo.UpdateFromRest(carbonVersionInfo);
                    this.MoveContentFile(path, dbDoc, dbVersionInfo, carbonVersionInfo, versionLabel);
                }
                catch (PathTooLongException ex)
                {
                    // The move failed on path length, so the row points at the temp file instead
                    // and the content is still kept.
                    SetDbVersionFileInfo(path, dbVersionInfo);

                    Logger.Log(cabinetId, documentId, LogLevel.Warn, ex,
                        string.Format(Resource.DocumentNameIsTooLong, versionLabel, path));
                }
                catch
                {
                    // Any other failure leaves no row pointing at the temp file, so the file is
                    // deleted before rethrowing.
                    DeleteFileSafe(path, dbDoc, this.fileSystem);
                    throw;
                }

                // If saving fails, the file is deleted when the row is new or its path changed.
                this.StorageContextSaveChanges(dbContext, dbVersionInfo);
            }
        }

        private void SkipDownloadContent(
            DocumentVersion dbVersionInfo,
            Document dbDoc,
            NdVersionInformation carbonVersionInfo)
        {
            using (var dbContext = this.StorageContextFactory.GetStorageContext())
            {
                // Attaching happens before UpdateFromRest so the context records the original
                // values and the edits are saved as changes.
                dbVersionInfo = AttachDocumentOrVersion(dbContext, dbVersionInfo, dbDoc);
                dbVersionInfo.UpdateFromRest(carbonVersionInfo);

                // The path is read after UpdateFromRest, from the attached row; a new row has
                // none, so nothing is deleted.
                if (!string.IsNullOrEmpty(dbVersionInfo.FilePath))
                {
                    DeleteFileSafe(dbVersionInfo.FilePath, dbDoc, this.fileSystem);
                }

                SetDbVersionFileInfo(null, dbVersionInfo);
                StorageContextSaveChanges(dbContext, dbVersionInfo);
            }
        }

        /// <summary>
        /// Returns a version tracked by dbContext. When none is stored, the document is attached
        /// and a new version is added through its Versions collection. That new version is what
        /// later shows as Added.
        /// </summary>
        private static DocumentVersion AttachDocumentOrVersion(LdServiceStorageDbContext dbContext,
            DocumentVersion dbVersionInfo, Document document)
        {
            if (dbVersionInfo == null)
            {
                dbContext.Documents.Attach(document);
                dbVersionInfo = new DocumentVersion { Document = document };
                document.Versions.Add(dbVersionInfo);
            }
            else
            {
                // An attached existing row starts Unchanged; later property edits are found on
                // save by comparing them with the values captured here.
                dbContext.DocumentVersions.Attach(dbVersionInfo);
            }

            return dbVersionInfo;
        }

        /// <summary>
        /// Cleans up before rethrowing. Suppose a row's path changed from "a.doc" to a new name and
        /// the save fails: the new file is deleted. If the path is unchanged, the file already
        /// belonged to the row and is kept.
        /// </summary>
        private void StorageContextSaveChanges(DbContext dbContext, DocumentVersion dbVersionInfo)
        {
            try
            {
                dbContext.SaveChanges();
            }
            catch
            {
                // Delete the file only if the version is new or its file path was changed
                if (dbContext.Entry(dbVersionInfo).State == EntityState.Added ||
                    !Equals(dbContext.Entry(dbVersionInfo).OriginalValues["FilePath"], dbVersionInfo.FilePath))
                {
                    DeleteFileSafe(dbVersionInfo.FilePath, dbVersionInfo.Document, this.fileSystem);
                }

                throw;
            }
        }

        /// <summary>
        /// True only when a stored row exists, its ModifiedUtc equals the remote Modified, its file
        /// exists, and the file's write time equals the recorded FileLastWriteTimeUtc.
        /// </summary>
        private bool IsLocalVersionOlderThanExternal(DocumentVersion dbVersionInfo,
            NdVersionInformation carbonVersionInfo)
        {
            return dbVersionInfo != null &&
                dbVersionInfo.ModifiedUtc == carbonVersionInfo.Modified &&
                this.fileSystem.Exists(dbVersionInfo.FilePath) &&
                dbVersionInfo.FileLastWriteTimeUtc == this.fileSystem.GetLastWriteTimeUtc(dbVersionInfo.FilePath);
        }

        /// <summary>
        /// The comparison ignores case, so "DOCX" and "docx" count as unchanged; a null row yields
        /// false.
        /// </summary>
        private bool IsVersionExtensionNotChanged(DocumentVersion dbVersionInfo,
            NdVersionInformation carbonVersionInfo)
        {
            return dbVersionInfo != null &&
                   dbVersionInfo.Extension.Equals(carbonVersionInfo.Extension, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the temp file's name. The using block disposes the stream before the method
        /// returns, so the file is closed when the caller moves it.
        /// </summary>
        private string DownloadContent(
            IOperationalDradaZoAdapter client,
            Document dbDoc,
            NdVersionInformation versionInfo,
            string versionLabel)
        {
            int versionNumber = versionInfo.Number;

            Logger.Log(dbDoc.CabinetId, dbDoc.DocumentId, LogLevel.Debug,
                string.Format(Resource.ReceivingVersionContentFromServer, versionLabel));

            FileStream fileStream = null;

            try
            {
                using (fileStream = this.storageLocation.CreateTempFileStream(dbDoc, versionInfo))
                {
                    // ThrowException turns a failed read into an exception, which the catch below
                    // logs and turns into a cleanup.
                    client
                        .ReadDocument(dbDoc.EnvelopeId, versionNumber, fileStream, false, false)
                        .ThrowException();

                    return fileStream.Name;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(
                    dbDoc.CabinetId,
                    dbDoc.DocumentId,
                    LogLevel.Error,
                    ex,
                    string.Format(Resource.FailedToDownloadVersionContentFromServer, versionLabel));

                // fileStream is still null if CreateTempFileStream itself threw, hence the
                // conditional access.
                DeleteFileSafe(fileStream?.Name, dbDoc, this.fileSystem);
                throw;
            }
        }

        /// <summary>
        /// The callback lets the base helper ask storageLocation for a full path by index. The
        /// destination it picks is then recorded on the row.
        /// </summary>
        private void MoveContentFile(string source, Document document, DocumentVersion dbVersionInfo,
            NdVersionInformation ndVersionInfo, string versionLabel)
        {
            var destination = MoveFileContent(
                source,
                dbVersionInfo.FilePath,
                document,
                this.fileSystem,
                index => this.storageLocation.GetFullFilePath(document, ndVersionInfo, index));

            SetDbVersionFileInfo(destination, dbVersionInfo);

            Logger.Log(document.CabinetId, document.DocumentId, LogLevel.Debug,
                string.Format(Resource.VersionContentWasMovedFromTo, versionLabel, source, destination));
        }

        /// <summary>
        /// A null path is the cleared form: size 0 and DateTime.MinValue. Otherwise size and write
        /// time are read from the file now, so they match what IsLocalVersionOlderThanExternal
        /// later compares.
        /// </summary>
        private void SetDbVersionFileInfo([CanBeNull]string path, DocumentVersion dbVersionInfo)
        {
            dbVersionInfo.FilePath = path;
            dbVersionInfo.FileSize = path == null ? 0 : this.fileSystem.GetLength(path);
            dbVersionInfo.FileLastWriteTimeUtc = path == null ? DateTime.MinValue : this.fileSystem.GetLastWriteTimeUtc(path);
        }
    }
}
