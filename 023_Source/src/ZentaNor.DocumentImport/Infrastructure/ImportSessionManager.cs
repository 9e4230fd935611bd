/*
 * Builds, stores and drives a user's document import sessions, blocking on each async storage
 * call. A session starts as a tree of items: CreateNewItems scans the chosen paths and validates
 * the tree bottom-up. SaveNewSession then flattens it into entry entities linked by ParentId.
 * Those entries sit in the storage collection while the session is the user's active one, or in a
 * per-session data file when it is saved behind it, and ActivateSession moves them from file to
 * collection. Reads rebuild the tree from the flat entries and recompute statuses top-down and
 * totals bottom-up. The enqueue, retry and cancel methods hand jobs to the import manager, each
 * carrying an implicit token from the manager and an explicit token from one of two replaceable
 * sources kept here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EnsureThat;
using NLog;
using ZentaNor.DocumentImport.Configuration;
using ZentaNor.DocumentImport.Contracts.Enumerations;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.Contracts.Models;
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.DAL.Models.Enumerations;
using ZentaNor.DocumentImport.Enumerations;
using ZentaNor.DocumentImport.Extensions;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.DocumentImport.Jobs;
using ZentaNor.DocumentImport.Models;
using ZentaNor.DocumentImport.ReportGeneration;
using ZentaNor.EmailData.Contracts;

namespace ZentaNor.DocumentImport.Infrastructure
{
    /// <summary>
    /// Keeps the user's import sessions: builds the session items from a scan of the chosen files and folders, stores
    /// the session and its entries, hands the active session to the <see cref="IImportManager"/> and closes it.
    /// Only the active session keeps its entries in the entries collection; a session saved behind it keeps them in
    /// its data file until it is activated.
    /// </summary>
    internal sealed class ImportSessionManager : IImportSessionManager
    {
        private readonly IDocumentImportStorageService storageService;
        private readonly IImportManager importManager;
        private readonly IFileSystemOperationWrapper fileSystemOperationWrapper;
        private readonly IFileSystemEntryEntityHelper fileSystemEntryEntityHelper;
        private readonly ISessionItemStatusHelper sessionItemStatusHelper;
        private readonly IImportReportGenerator reportGenerator;
        private readonly IDocumentImportMaintenanceService maintenanceService;
        private readonly IAuditService auditService;
        private readonly ISplunkService splunkService;
        private readonly IEmailDataReader emailDataReader;
        private readonly LimitsAndRestrictionsConfiguration limitsConfiguration;
        private readonly ReportingConfiguration reportingConfiguration;
        private readonly ILogger logger;
        /// <summary>
        /// Explicit cancellation source for session start jobs; CancelSessionUpload cancels it and
        /// puts a fresh one in its place, so only jobs enqueued before that call see the
        /// cancellation.
        /// </summary>
        private CancellationTokenSource sessionCancellationSource = new CancellationTokenSource();
        /// <summary>
        /// Explicit cancellation source for retry jobs, replaced after each cancel by
        /// CancelAllRetries in the same way.
        /// </summary>
        private CancellationTokenSource retriesCancellationSource = new CancellationTokenSource();

        public ImportSessionManager(
            IDocumentImportStorageService storageService,
            IImportManager importManager,
            IFileSystemOperationWrapper fileSystemOperationWrapper,
            IFileSystemEntryEntityHelper fileSystemEntryEntityHelper,
            ISessionItemStatusHelper sessionItemStatusHelper,
            IImportReportGenerator reportGenerator,
            IDocumentImportMaintenanceService maintenanceService,
            IAuditService auditService,
            ISplunkService splunkService,
            IEmailDataReader emailDataReader,
            LimitsAndRestrictionsConfiguration limitsConfiguration,
            ReportingConfiguration reportingConfiguration,
            ILogger logger)
        {
            // Each dependency is checked here, so a null argument throws at construction rather
            // than on first use.
            this.storageService = Ensure.Any.IsNotNull(storageService, nameof(storageService));
            this.importManager = Ensure.Any.IsNotNull(importManager, nameof(importManager));
            this.fileSystemOperationWrapper = Ensure.Any.IsNotNull(fileSystemOperationWrapper, nameof(fileSystemOperationWrapper));
            this.fileSystemEntryEntityHelper = Ensure.Any.IsNotNull(fileSystemEntryEntityHelper, nameof(fileSystemEntryEntityHelper));
            this.sessionItemStatusHelper = Ensure.Any.IsNotNull(sessionItemStatusHelper, nameof(sessionItemStatusHelper));
            this.reportGenerator = Ensure.Any.IsNotNull(reportGenerator, nameof(reportGenerator));
            this.maintenanceService = Ensure.Any.IsNotNull(maintenanceService, nameof(maintenanceService));
            this.auditService = Ensure.Any.IsNotNull(auditService, nameof(auditService));
            this.splunkService = Ensure.Any.IsNotNull(splunkService, nameof(splunkService));
            this.emailDataReader = Ensure.Any.IsNotNull(emailDataReader, nameof(emailDataReader));
            this.limitsConfiguration = Ensure.Any.IsNotNull(limitsConfiguration, nameof(limitsConfiguration));
            this.reportingConfiguration = Ensure.Any.IsNotNull(reportingConfiguration, nameof(reportingConfiguration));
            this.logger = Ensure.Any.IsNotNull(logger, nameof(logger));
        }

        public ImportSession SaveNewSession(
            string userId,
            string destinationId,
            int destinationType,
            string destinationName,
            string destinationCabinetId,
            string destinationRepositoryId,
            List<DocumentImportProfileAttribute> profileAttributes,
            List<ImportSessionItem> rootItems,
            CancellationToken cancellationToken)
        {
            Ensure.String.IsNotNullOrEmpty(userId, nameof(userId));
            Ensure.Any.IsNotNull(rootItems, nameof(rootItems));

            // The new session becomes active only when the user has none yet; otherwise it is
            // saved behind the active one and its entries go to a data file instead of the
            // collection.
            bool isActive = this.storageService.GetActiveSessionAsync(userId, cancellationToken).GetAwaiter().GetResult() == null;
            var session = new DocumentImportSessionEntity
            {
                Id = Guid.NewGuid(),
                UserId = userId,
                IsActive = isActive,
                DestinationId = destinationId,
                DestinationType = destinationType,
                DestinationName = destinationName,
                DestinationCabinetId = destinationCabinetId,
                DestinationRepositoryId = destinationRepositoryId,
                State = SessionState.New,
                ProfileAttributes = profileAttributes?.Select(attribute => attribute.ToDbModel()).ToList(),
                SessionItemsStorage = isActive ? SessionItemsStorage.Collection : SessionItemsStorage.File,
                UpdatedUtc = DateTime.UtcNow,
            };

            // Filled in parent-before-child order by the recursive AddEntities; the entries of all
            // root trees land in one flat list, linked only by ParentId.
            var entities = new List<FileSystemEntryEntity>();
            foreach (ImportSessionItem item in rootItems)
            {
                // AddEntities throws once cancellation is requested, and since nothing is stored
                // before this loop ends, a canceled save leaves no session behind.
                this.AddEntities(session, item, null, entities, cancellationToken);
            }

            // Example: one root folder holding two files and one subfolder gives 2 files and 2
            // folders, the root folder itself included.
            session.TotalNumberOfFiles = entities.Count(entity => !entity.IsFolder);
            session.TotalNumberOfFolders = entities.Count(entity => entity.IsFolder);

            // The session record is written before its entries, and the entries go to the store
            // that matches the SessionItemsStorage chosen above.
            this.storageService.AddOrUpdateSessionAsync(session, cancellationToken).GetAwaiter().GetResult();
            if (isActive)
            {
                this.storageService.InsertEntitiesAsync(entities, cancellationToken).GetAwaiter().GetResult();
            }
            else
            {
                this.storageService.SaveEntitiesToDataFileAsync(session.Id.ToString(), entities, cancellationToken).GetAwaiter().GetResult();
            }

            this.logger.Info($"Session {session.Id} saved: {session.TotalNumberOfFiles} files, {session.TotalNumberOfFolders} folders, active: {isActive}.");
            // The returned tree is rebuilt from the stored entities, so the caller gets the new
            // entity Ids and statuses computed for the New state rather than the items passed in.
            return this.ToContract(session, new ImportSession { RootItems = this.BuildItems(entities, session.State) });
        }

        public async Task<ImportSessionShort> ActivateSession(string userId, Guid sessionId, CancellationToken cancellationToken)
        {
            DocumentImportSessionEntity session = await this.storageService.GetSessionAsync(userId, sessionId, cancellationToken).ConfigureAwait(false);
            // An unknown session yields null and nothing is changed.
            if (session == null)
            {
                return null;
            }

            // Entries of a session saved behind another are copied from its data file into the
            // collection before the file is deleted, so a failed copy still leaves the file to
            // load from.
            if (session.SessionItemsStorage == SessionItemsStorage.File)
            {
                await this.storageService.SaveImportSessionEntriesFromFile(session.Id, cancellationToken).ConfigureAwait(false);
                await this.storageService.DeleteSessionDataFileAsync(userId, session.Id, cancellationToken).ConfigureAwait(false);
                session.SessionItemsStorage = SessionItemsStorage.Collection;
            }

            session.IsActive = true;
            // Saved after the storage switch, so the stored record claims collection storage only
            // once the entries have been copied there.
            await this.storageService.UpdateAsync(session, cancellationToken).ConfigureAwait(false);
            this.logger.Debug($"Session {session.Id} activated.");
            return this.ToContract(session, new ImportSessionShort());
        }

        /// <summary>
        /// Only records the queued date; no job is handed to the import manager here.
        /// </summary>
        public void QueueSession(string userId, Guid sessionId)
        {
            this.storageService.SetSessionQueuedDateAsync(userId, sessionId).GetAwaiter().GetResult();
        }

        public ImportSession GetActiveSession(string userId, CancellationToken cancellationToken)
        {
            DocumentImportSessionEntity session = this.storageService.GetActiveSessionAsync(userId, cancellationToken).GetAwaiter().GetResult();
            // Null when the user has no active session; otherwise the full tree, read from the
            // data file or the collection as GetEntities chooses.
            return session == null
                ? null
                : this.ToContract(session, new ImportSession { RootItems = this.BuildItems(this.GetEntities(session, cancellationToken), session.State) });
        }

        public ImportSessionShort GetSession(string userId, Guid sessionId, CancellationToken cancellationToken)
        {
            DocumentImportSessionEntity session = this.storageService.GetSessionAsync(userId, sessionId, cancellationToken).GetAwaiter().GetResult();
            return session == null ? null : this.ToContract(session, new ImportSessionShort());
        }

        public List<ImportSessionItem> GetSessionItems(string userId, Guid sessionId, CancellationToken cancellationToken)
        {
            DocumentImportSessionEntity session = this.storageService.GetSessionAsync(userId, sessionId, cancellationToken).GetAwaiter().GetResult();
            // An unknown session yields an empty list rather than null.
            return session == null ? new List<ImportSessionItem>() : this.BuildItems(this.GetEntities(session, cancellationToken), session.State);
        }

        public IList<ImportSessionShort> GetUserSessions(string userId)
        {
            // The filter accepts every session, so all of the user's sessions are returned, active
            // or not.
            return this.storageService.GetSessionsAsync(userId, _ => true, CancellationToken.None).GetAwaiter().GetResult()
                .Select(session => this.ToContract(session, new ImportSessionShort()))
                .ToList();
        }

        public ImportSessionProgressInfo GetImportSessionProgressInfo(string userId, Guid sessionId, CancellationToken cancellationToken)
        {
            DocumentImportSessionEntity session = this.storageService.GetSessionAsync(userId, sessionId, cancellationToken).GetAwaiter().GetResult();
            // Only files count towards progress; folders are dropped, and an unknown session
            // reports zero for every figure.
            List<FileSystemEntryEntity> files = session == null
                ? new List<FileSystemEntryEntity>()
                : this.GetEntities(session, cancellationToken).Where(entity => !entity.IsFolder).ToList();

            return new ImportSessionProgressInfo
            {
                TotalFilesCount = files.Count,
                UploadedFilesCount = files.Count(file => file.State == ImportEntryState.Completed),
                FailedFilesCount = files.Count(file => file.State == ImportEntryState.Failed || file.State == ImportEntryState.InvalidItem),
                CanceledFilesCount = files.Count(file => file.State == ImportEntryState.Canceled),
                TotalFilesSize = files.Sum(file => file.Size),
                ProcessedFilesSize = files.Where(file => file.IsImportCompleted()).Sum(file => file.Size),
            };
        }

        /// <summary>
        /// Entries and the data file are removed before the session record, so if a step throws the
        /// session is still stored and the deletion can be run again.
        /// </summary>
        public void DeleteSession(string userId, Guid sessionId)
        {
            this.storageService.DeleteSessionEntitiesAsync(userId, sessionId, CancellationToken.None).GetAwaiter().GetResult();
            this.storageService.DeleteSessionDataFileAsync(userId, sessionId, CancellationToken.None).GetAwaiter().GetResult();
            this.storageService.DeleteSessionAsync(userId, sessionId, CancellationToken.None).GetAwaiter().GetResult();
            this.logger.Debug($"Session {sessionId} deleted.");
        }

        public List<ImportSessionItem> CreateNewItems(List<TreeItem> items, CancellationToken cancellationToken)
        {
            Ensure.Any.IsNotNull(items, nameof(items));

            // Each chosen path becomes a root item with no parent; CreateItem scans and validates
            // its whole subtree.
            return items.Select(item => this.CreateItem(item, null, cancellationToken)).ToList();
        }

        public void ValidateOnChildRemoval(ImportSessionItem parentItem)
        {
            Ensure.Any.IsNotNull(parentItem, nameof(parentItem));

            // Validate resets the parent's state and recomputes its totals from the children left,
            // so a folder can newly become empty or drop under the subfolder limit; only this item
            // is revalidated, and its own ancestors keep their totals.
            this.Validate(parentItem);
        }

        public void Start(string userId)
        {
            // The manager is started before the active session is looked at, so the enqueue below
            // finds it running.
            this.importManager.Start(userId);

            DocumentImportSessionEntity session = this.storageService.GetActiveSessionAsync(userId, CancellationToken.None).GetAwaiter().GetResult();
            // Only a session left in progress is resumed here; a session in any other state waits
            // for an explicit enqueue.
            if (session?.State == SessionState.ImportInProgress)
            {
                this.splunkService.LogSessionRestored(session, userId).GetAwaiter().GetResult();
                this.auditService.LogSessionResumed(session);
                this.EnqueueActiveImportSession(userId);
            }
        }

        public void Stop(string userId)
        {
            // The unload is logged while the manager still runs; the manager is stopped whatever
            // the session's state, and also when there is no active session.
            DocumentImportSessionEntity session = this.storageService.GetActiveSessionAsync(userId, CancellationToken.None).GetAwaiter().GetResult();
            if (session?.State == SessionState.ImportInProgress)
            {
                this.splunkService.LogSessionUnloaded(session, userId).GetAwaiter().GetResult();
                this.auditService.LogSessionStopped(session);
            }

            this.importManager.Stop();
        }

        public void EnqueueActiveImportSession(string userId)
        {
            DocumentImportSessionEntity session = this.storageService.GetActiveSessionAsync(userId, CancellationToken.None).GetAwaiter().GetResult();
            if (session == null)
            {
                this.logger.Debug("There is no active session to enqueue.");
                return;
            }

            // Starts the manager on demand, so enqueueing works even when Start was not called
            // first.
            if (!this.importManager.IsStarted)
            {
                this.importManager.Start(userId);
            }

            // The start events are logged only for a session that has not begun, so a session
            // resumed from Start is not reported as started again.
            if (session.State == SessionState.New)
            {
                this.splunkService.LogSessionStarted(session, userId).GetAwaiter().GetResult();
                this.auditService.LogSessionStarted(session);
            }

            // The session Id serves as both the session Id and the item Id of the start job; its
            // explicit token comes from the current session source.
            this.importManager.Enqueue(new EnqueuedImportJobModel(
                userId, session.Id, session.Id, typeof(StartImportSessionJob), this.CreateCancellationContext(this.sessionCancellationSource)));
        }

        public async Task<bool> CancelSessionUpload(string userId)
        {
            // Cancels the jobs holding the current token, then swaps in a fresh source so sessions
            // enqueued later do not start out canceled.
            this.sessionCancellationSource.Cancel();
            this.sessionCancellationSource = new CancellationTokenSource();

            return await this.importManager.CancelAsync(userId).ConfigureAwait(false);
        }

        public void PauseImportSession(string userId)
        {
            // The manager stops first; the pause is audited only when an active session exists.
            this.importManager.Stop();

            DocumentImportSessionEntity session = this.storageService.GetActiveSessionAsync(userId, CancellationToken.None).GetAwaiter().GetResult();
            if (session != null)
            {
                this.auditService.LogSessionPaused(session);
            }
        }

        public ImportSessionShort FinishImportSession(string userId, bool deleteSessionOnFinishing)
        {
            DocumentImportSessionEntity session = this.storageService.GetActiveSessionAsync(userId, CancellationToken.None).GetAwaiter().GetResult();
            // Returns null when the user has no active session.
            if (session == null)
            {
                return null;
            }

            // The state change returns the stored session, and that object is used from here on.
            session = this.storageService.SetSessionStateAsync(userId, session.Id, SessionState.Done, false).GetAwaiter().GetResult();
            if (deleteSessionOnFinishing)
            {
                // The flag is written to storage and set on the returned object as well, since
                // that object was read before the flag changed.
                this.storageService.SetSessionShouldBeDeletedStateAsync(userId, session.Id, true).GetAwaiter().GetResult();
                session.ShouldBeDeleted = true;
            }

            this.splunkService.LogSessionFinished(session, userId).GetAwaiter().GetResult();
            this.auditService.LogSessionClosed(session);
            // A purge is requested after every finish, whether or not this session was marked for
            // deletion.
            this.maintenanceService.EnqueueSessionsPurge(userId);

            return this.ToContract(session, new ImportSessionShort());
        }

        public void Retry(string userId, IEnumerable<Guid> ids, bool isUserAction)
        {
            // Nothing is retried when the user has no active session; below, unknown Ids and
            // folders are skipped.
            DocumentImportSessionEntity session = this.storageService.GetActiveSessionAsync(userId, CancellationToken.None).GetAwaiter().GetResult();
            if (session == null)
            {
                return;
            }

            if (!this.importManager.IsStarted)
            {
                this.importManager.Start(userId);
            }

            foreach (Guid id in ids)
            {
                FileSystemEntryEntity entity = this.storageService.GetEntityAsync(userId, id, CancellationToken.None).GetAwaiter().GetResult();
                if (entity == null || entity.IsFolder)
                {
                    continue;
                }

                // Only retries started by the user raise the attempt counter; automatic retries
                // leave it unchanged.
                if (isUserAction)
                {
                    entity.ManualRetryInfo.Attempt++;
                }

                // out of the final states until the retry is done, so that the session does not count as finished meanwhile
                entity.State = ImportEntryState.Retry;
                // Also clears an earlier explicit cancel from CancelRetries, so SetStatus no
                // longer reports the entry as explicitly canceled.
                entity.ManualRetryInfo.RescheduleManualRetry = true;
                entity.ManualRetryInfo.IsExplicitlyCanceled = false;
                this.storageService.UpdateAsync(entity, CancellationToken.None).GetAwaiter().GetResult();

                // Each retry job uses the entity's own session Id and the current retries source,
                // so CancelAllRetries can cancel it.
                this.importManager.Enqueue(new EnqueuedImportJobModel(
                    userId, entity.ImportSessionId, entity.Id, typeof(RetryImportDocumentJob), this.CreateCancellationContext(this.retriesCancellationSource))
                {
                    IsManualRetry = isUserAction,
                });
            }

            // A session whose upload had finished goes back to in progress once retries are queued
            // into it; other states are left as they are.
            if (session.State == SessionState.UploadFinished)
            {
                this.storageService.SetSessionStateAsync(userId, session.Id, SessionState.ImportInProgress).GetAwaiter().GetResult();
            }
        }

        public void CancelRetries(string userId, IEnumerable<Guid> ids)
        {
            // Marks entries canceled in storage only; jobs already queued are not signalled, which
            // CancelAllRetries does through the token.
            foreach (Guid id in ids)
            {
                FileSystemEntryEntity entity = this.storageService.GetEntityAsync(userId, id, CancellationToken.None).GetAwaiter().GetResult();
                if (entity == null)
                {
                    continue;
                }

                entity.State = ImportEntryState.Canceled;
                entity.ManualRetryInfo.RescheduleManualRetry = false;
                entity.ManualRetryInfo.IsExplicitlyCanceled = true;
                this.storageService.UpdateAsync(entity, CancellationToken.None).GetAwaiter().GetResult();
            }
        }

        public void CancelAllRetries()
        {
            // Every queued retry job shares this source's token; replacing it lets retries
            // enqueued afterwards run.
            this.retriesCancellationSource.Cancel();
            this.retriesCancellationSource = new CancellationTokenSource();
        }

        public string GenerateImportSessionReports(string userId, bool markReportAsFinal)
        {
            return this.reportGenerator.GenerateImportSessionReport(userId, markReportAsFinal);
        }

        public string GetActiveImportSessionReportsFolder(string userId)
        {
            return this.reportGenerator.GetActiveImportSessionReportsFolder(userId);
        }

        public string GetReportsRootFolder()
        {
            // Environment variables in the configured path are expanded; for example,
            // %LOCALAPPDATA%\Reports becomes the user's local application data folder followed by
            // \Reports.
            return Environment.ExpandEnvironmentVariables(this.reportingConfiguration.ReportsRootFolder);
        }

        public void AllowToDeleteSessions(string userId, IEnumerable<Guid> sessionIds)
        {
            // Each session is only flagged here; one purge is requested after the loop for all of
            // them.
            foreach (Guid sessionId in sessionIds)
            {
                this.storageService.SetSessionShouldBeDeletedStateAsync(userId, sessionId, true).GetAwaiter().GetResult();
            }

            this.maintenanceService.EnqueueSessionsPurge(userId);
        }

        private JobCancellationContext CreateCancellationContext(CancellationTokenSource explicitCancellationSource)
        {
            // A job can be canceled through either token: the implicit one from the import
            // manager's session source, or the explicit one passed in. Both tokens are taken now,
            // so a later swap of either source does not reach jobs already enqueued.
            return new JobCancellationContext(new List<ReasonedCancellationToken>
            {
                new ReasonedCancellationToken { Reason = CancellationReason.Implicit, Token = this.importManager.GetSessionCancellationSource().Token },
                new ReasonedCancellationToken { Reason = CancellationReason.Explicit, Token = explicitCancellationSource.Token },
            });
        }

        private IEnumerable<FileSystemEntryEntity> GetEntities(DocumentImportSessionEntity session, CancellationToken cancellationToken)
        {
            // Reads the entries from wherever SessionItemsStorage says they are; the data file
            // holds them for a session saved behind the active one.
            return (session.SessionItemsStorage == SessionItemsStorage.File
                    ? this.storageService.GetSessionEntitiesFromDataFileAsync(session.Id, _ => true, cancellationToken)
                    : this.storageService.GetSessionEntitiesAsync(session.UserId, session.Id, cancellationToken))
                .GetAwaiter().GetResult();
        }

        private void AddEntities(DocumentImportSessionEntity session, ImportSessionItem item, Guid? parentId, List<FileSystemEntryEntity> entities, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Trailing separators are trimmed so a folder path such as C:\Docs\Reports\ yields
            // Reports instead of an empty name; a file's name is taken without its extension,
            // which is stored separately.
            string name = item.IsFolder
                ? Path.GetFileName(item.FullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))
                : this.fileSystemOperationWrapper.GetFileNameWithoutExtension(item.FullPath);
            // Each entry gets a fresh Id and points to its parent's Id; an item already judged
            // invalid keeps that state, and every other starts as Pending.
            var entity = new FileSystemEntryEntity
            {
                Id = Guid.NewGuid(),
                UserId = session.UserId,
                ParentId = parentId,
                ImportSessionId = session.Id,
                Path = item.FullPath,
                SanitizedName = this.fileSystemEntryEntityHelper.ReplaceProhibitedCharacters(name),
                Extension = item.IsFolder ? null : this.fileSystemOperationWrapper.GetFileExtensionWithoutDot(item.FullPath),
                IsFolder = item.IsFolder,
                Size = item.TotalSize,
                FilesCount = item.FilesCount,
                State = item.State == ImportSessionItemState.InvalidItem ? ImportEntryState.InvalidItem : ImportEntryState.Pending,
                ErrorCode = (int)item.ErrorCode,
                UpdatedUtc = DateTime.UtcNow,
            };

            // Only files get file properties, and e-mail data is read only for files the reader
            // recognises as e-mail.
            if (!item.IsFolder)
            {
                entity.FileProperties = this.fileSystemEntryEntityHelper.GetFileProperties(item.FullPath, false);
                if (this.emailDataReader.IsEmail(item.FullPath))
                {
                    // A read failure is logged as a warning instead of failing the whole save.
                    entity.EmailProperties = this.emailDataReader
                        .ReadEmailDataSafe(item.FullPath, ex => this.logger.Warn(ex, $"E-mail data of {item.FullPath} cannot be read."))
                        .ToEmailProperties();
                }
            }

            entities.Add(entity);
            // The parent is added before its children, and a null child list counts as empty.
            foreach (ImportSessionItem child in item.ChildItems ?? new List<ImportSessionItem>())
            {
                this.AddEntities(session, child, entity.Id, entities, cancellationToken);
            }
        }

        private List<ImportSessionItem> BuildItems(IEnumerable<FileSystemEntryEntity> entities, SessionState sessionState)
        {
            // ToDictionary throws on a duplicate Id, so the entities of one session must have
            // unique Ids.
            Dictionary<Guid, FileSystemEntryEntity> entitiesById = entities.ToDictionary(entity => entity.Id);
            // Every item starts with an empty child list; states, error codes and counts are
            // filled in later by SetStatus.
            Dictionary<Guid, ImportSessionItem> items = entitiesById.Values.ToDictionary(entity => entity.Id, entity => new ImportSessionItem
            {
                Id = entity.Id,
                EnvelopeId = entity.EnvelopeId,
                FullPath = entity.Path,
                IsFolder = entity.IsFolder,
                TotalSize = entity.Size,
                ContentHash = entity.FileProperties?.ContentHash,
                RescheduleManualRetry = entity.ManualRetryInfo?.RescheduleManualRetry == true,
                ChildItems = new List<ImportSessionItem>(),
            });

            var rootItems = new List<ImportSessionItem>();
            foreach (FileSystemEntryEntity entity in entitiesById.Values)
            {
                // An entry whose parent is missing from the set becomes a root item instead of
                // being dropped.
                if (entity.ParentId.HasValue && items.TryGetValue(entity.ParentId.Value, out ImportSessionItem parent))
                {
                    items[entity.Id].Parent = parent;
                    parent.ChildItems.Add(items[entity.Id]);
                }
                else
                {
                    rootItems.Add(items[entity.Id]);
                }
            }

            // Status is set from each root down, so each child sees its parent's state already
            // computed.
            foreach (ImportSessionItem rootItem in rootItems)
            {
                this.SetStatus(rootItem, entitiesById, sessionState);
            }

            return rootItems;
        }

        private void SetStatus(ImportSessionItem item, Dictionary<Guid, FileSystemEntryEntity> entitiesById, SessionState sessionState)
        {
            FileSystemEntryEntity entity = entitiesById[item.Id];
            // The status helper combines the entry's stored state, errors and explicit-cancel flag
            // with the parent's computed state and the session state.
            SessionItemStatusDescription status = this.sessionItemStatusHelper.GetSessionItemStatusDescription(
                entity.State,
                this.fileSystemEntryEntityHelper.GetErrorCode(entity.ErrorCode),
                entity.Errors,
                item.Parent?.State,
                item.Parent?.ErrorCode,
                sessionState,
                entity.ManualRetryInfo?.IsExplicitlyCanceled == true);

            item.State = status.State;
            item.ErrorCode = status.ErrorCode;
            item.ImportFailureDetails = status.ImportFailureDetails;
            // Collects the failed ancestors: for a root A marked Failed, a child B not failed and
            // a grandchild C, C gets [A]; had B failed too, C would get [A, B]. Root items get an
            // empty list.
            item.FailedParents = item.Parent == null
                ? new List<Guid>()
                : item.Parent.FailedParents.Concat(item.Parent.State == ImportSessionItemState.Failed ? new[] { item.Parent.Id } : new Guid[0]).ToList();

            foreach (ImportSessionItem child in item.ChildItems)
            {
                this.SetStatus(child, entitiesById, sessionState);
            }

            // Runs after the children so a folder's counts and sizes are the sums of its
            // children's; a folder's stored size is replaced by that sum.
            Summarize(item);
        }

        private ImportSessionItem CreateItem(TreeItem treeItem, ImportSessionItem parent, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            var item = new ImportSessionItem
            {
                Id = Guid.NewGuid(),
                Parent = parent,
                FullPath = treeItem.Path,
                IsFolder = treeItem.IsFolder,
                ChildItems = new List<ImportSessionItem>(),
            };

            if (item.IsFolder)
            {
                // An explicit child list is used as given, even when empty. Only a null list makes
                // the folder be scanned on disk, subfolders first and then files, one level at a
                // time through the recursion.
                List<TreeItem> children = treeItem.ChildItems ?? Directory.EnumerateDirectories(treeItem.Path)
                    .Select(path => new TreeItem { Path = path, IsFolder = true })
                    .Concat(Directory.EnumerateFiles(treeItem.Path).Select(path => new TreeItem { Path = path }))
                    .ToList();
                item.ChildItems = children.Select(child => this.CreateItem(child, item, cancellationToken)).ToList();
            }
            else
            {
                item.TotalSize = this.fileSystemOperationWrapper.GetFileLength(item.FullPath);
            }

            // Validated after its children, so folder totals come from children already judged;
            // the tree is thus validated bottom-up.
            this.Validate(item);
            return item;
        }

        private void Validate(ImportSessionItem item)
        {
            // The state is reset first, so a revalidated item loses an error that no longer
            // applies.
            item.State = ImportSessionItemState.New;
            item.ErrorCode = ErrorCode.None;

            if (item.IsFolder)
            {
                // Totals are needed before the checks because the subfolder limit reads
                // ChildFoldersCount. The subfolder check wins over the empty-folder one, and a
                // folder is not marked invalid because of invalid children.
                Summarize(item);
                // ChildFoldersCount counts all nested folders: two subfolders, one holding three
                // more, give 5, which passes a limit of 5 and fails a limit of 4.
                if (item.ChildFoldersCount > this.limitsConfiguration.MaxSubfoldersNumber)
                {
                    SetInvalid(item, ErrorCode.TooManySubfolders);
                }
                else if (item.ChildItems.Count == 0 && !this.limitsConfiguration.AllowEmptyFolders)
                {
                    SetInvalid(item, ErrorCode.EmptyFolder);
                }

                return;
            }

            string extension = this.fileSystemOperationWrapper.GetFileExtensionWithoutDot(item.FullPath);
            // Checks run in order and the first hit decides the error: zero size, then over the
            // size limit (a size equal to the limit passes), then no extension, then a listed
            // extension.
            if (item.TotalSize == 0)
            {
                SetInvalid(item, ErrorCode.ZeroSizeFile);
            }
            else if (item.TotalSize > this.limitsConfiguration.MaxFileSize)
            {
                SetInvalid(item, ErrorCode.FileTooBig);
            }
            else if (string.IsNullOrEmpty(extension))
            {
                SetInvalid(item, ErrorCode.EmptyFileExtension);
            }
            else if (this.limitsConfiguration.InvalidExtensions.Contains("." + extension, StringComparer.OrdinalIgnoreCase))
            {
                // The extension is matched with a leading dot and ignoring case, so a file ending
                // in .TMP matches a listed .tmp.
                SetInvalid(item, ErrorCode.InvalidFileExtension);
            }

            // Summarized after the checks because an invalid file contributes nothing to
            // ValidContentTotalSize.
            Summarize(item);
        }

        private static void SetInvalid(ImportSessionItem item, ErrorCode errorCode)
        {
            item.State = ImportSessionItemState.InvalidItem;
            item.ErrorCode = errorCode;
        }

        /// <summary>
        /// Not recursive, so the children must already be summarized. Example: a folder with files
        /// of 10 and 20 bytes, the second invalid, and one empty subfolder gets FilesCount 2,
        /// TotalItemsCount 4 (itself, two files, the subfolder), TotalSize 30,
        /// ValidContentTotalSize 10 and ChildFoldersCount 1.
        /// </summary>
        private static void Summarize(ImportSessionItem item)
        {
            if (!item.IsFolder)
            {
                item.FilesCount = 1;
                item.TotalItemsCount = 1;
                item.ValidContentTotalSize = item.State == ImportSessionItemState.InvalidItem ? 0 : item.TotalSize;
                return;
            }

            item.FilesCount = item.ChildItems.Sum(child => child.FilesCount);
            item.TotalItemsCount = 1 + item.ChildItems.Sum(child => child.TotalItemsCount);
            item.TotalSize = item.ChildItems.Sum(child => child.TotalSize);
            item.ValidContentTotalSize = item.ChildItems.Sum(child => child.ValidContentTotalSize);
            item.ChildFoldersCount = item.ChildItems.Where(child => child.IsFolder).Sum(child => 1 + child.ChildFoldersCount);
        }

        /// <summary>
        /// Fills the given object, which may be a full ImportSession, and returns that same
        /// instance, so callers can set RootItems beforehand.
        /// </summary>
        private T ToContract<T>(DocumentImportSessionEntity session, T result)
            where T : ImportSessionShort
        {
            result.SessionId = session.Id;
            result.UserId = session.UserId;
            result.DestinationId = session.DestinationId;
            result.DestinationType = session.DestinationType;
            result.DestinationCabinetId = session.DestinationCabinetId;
            result.DestinationName = session.DestinationName;
            result.QueuedDateUtc = session.QueuedDateUtc;
            result.TotalNumberOfFiles = session.TotalNumberOfFiles;
            result.TotalNumberOfFolders = session.TotalNumberOfFolders;
            result.SessionState = session.State.ToImportSessionState();
            result.IsActive = session.IsActive;
            result.ProfileAttributes = session.ProfileAttributes?.Select(attribute => attribute.ToContractModel()).ToList();
            result.ReportsFolderPath = session.ReportsFolderPath;
            // The stored failure category number is cast to the enum; a session without a report
            // gets null.
            result.ImportSessionReport = session.DocumentImportSessionReport?.Select(record => new ImportSessionReportRecord
            {
                NumberOfFiles = record.NumberOfFiles,
                IsSuccessful = record.IsSuccessful,
                FailureCategory = (FailureCategory)record.FailureCategory,
            }).ToList();

            return result;
        }
    }
}
