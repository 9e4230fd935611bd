/*
 * Keeps local cached copies ("echoes") of server documents and attachments in step with the server
 * for the signed-in user. Obtain calls place documents in a per-user cache folder and record them
 * through the data adapters. Saved or closed files are protected and queued on UploadManager,
 * whose completion events update the stored echo state, push notifications on the global event
 * stream, delete failed shells and check documents back in. Start authenticates, starts the
 * per-user services and goes online, and Stop tears them down. Connection and offline-mode events
 * move between SwitchToOffline and SwitchToOnline under one lock that guards the shared isOffline
 * flag. Most public calls return InvalidState or do nothing while currentUserId is null.
 */
namespace ZentaNor.Client.BusinessLogic
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Reactive.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;

    using Common.Contracts;
    using Common.Contracts.Enums;
    using Common.Contracts.Infrastructure;
    using Common.Contracts.Interfaces;
    using Common.Contracts.Interfaces.DisabledAddinsTracking;
    using Common.Contracts.Models;
    using Common.Contracts.Models.ObtainDocument;
    using Common.Contracts.Models.Splunk;
    using Common.Contracts.netfx.System.Reactive;
    using Common.Helpers;
    using Common.Infrastructure;
    using Common.Infrastructure.Tracing;
    using COM;
    using COM.States;
    using DecoratorAddin.Attributes;
    using DocumentImport;
    using Messages = Common.Contracts.Models.Messages;
    using NotificationArea = Common.Contracts.Models.Messages.NotificationArea;
    using OpenDocuments;
    using Properties;
    using ZentaNor.Rest.Contracts.Enums;
    using ZentaNor.Rest.Contracts.Enums.V2;
    using ZentaNor.Rest.Contracts.Exceptions;
    using ZentaNor.Rest.Contracts.Models;
    using ZentaNor.Rest.Contracts.Models.V1;
    using ZentaNor.Rest.Contracts.Models.V2;
    using ZentaNor.Rest.Infrastructure.Interfaces;
    using Uploading;
    using ConnectionToZentaNorState = ZentaNor.Client.Common.Contracts.Enums.ConnectionToZentaNorState;
    using ClientContext = ZentaNor.Client.Common.Contracts.Infrastructure.ClientContext;
    using FileNameNormalization = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameNormalization;
    using JournalHelper = ZentaNor.Client.Common.Contracts.Infrastructure.JournalHelper;

    /// <summary>
    /// Central echoing service: reacts to upload completion events, connection changes and logout
    /// messages, and exposes obtain, upload, check-in, delete and rename operations that combine
    /// server calls with local echo-record bookkeeping.
    /// </summary>
    public class Echoing : IEchoingProcess, IDisposable
    {
        private readonly IFileCacheManager fileCacheManager;
        /// <summary>
        /// Concrete upload queue; its DocumentUploaded and DocumentAttachmentUploaded events are
        /// hooked in the constructor and drive OnDocumentUploaded and OnDocumentAttachmentUploaded.
        /// </summary>
        private readonly UploadManager uploadManager;
        private readonly IEchoingDataAdapter dataAdapter;
        private readonly IZentaNorAdapter zentaNorAdapter;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IUserAdapter userAdapter;
        private readonly ICacheControl cacheControl;
        private readonly IAuthenticationStorageAdapter authenticationStorageAdapter;
        private readonly IEventStream globalEvents;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        private readonly IMessageProvider messageProvider;
        private readonly ICheckoutManager checkoutManager;
        private readonly IDocumentStatusesAdapter documentStatusesAdapter;
        private readonly IAddinActivationAdapter addinActivationAdapter;
        private readonly IHostSettingsProvider hostSettingsProvider;
        private readonly IRenviDexHandOffManager renviDexHandOffManager;
        private readonly INdDocumentsBackupManager backupManager;
        private readonly IConnectionMonitor connectionMonitor;
        private readonly IProfileColumnsHelper profileColumnsHelper;
        private readonly ICacheSettings cacheSettings;
        private readonly IOpenDocumentsScheduler openDocumentsScheduler;
        private readonly IClientData clientData;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly IFileInfoHelper fileInfoHelper;
        private readonly ISplunkEventsPublisher splunkEventsPublisher;
        private readonly IDeletedDocumentsAdapter deletedDocumentsAdapter;
        private readonly IPredictedDocumentCaching predictedDocumentCaching;
        private readonly IExtensibilityDataAdapter extensibilityDataAdapter;
        private readonly IEchoingAttachmentsDataAdapter echoingAttachmentsDataAdapter;
        private readonly IFileNameFormatingSettings fileNameFormatingSettings;
        private readonly IDocumentImportService documentImportService;
        private readonly IOfflineModeManager offlineModeManager;

        /// <summary>
        /// States that mean a file has local changes not yet confirmed on the server. They select
        /// the records to warn about when going offline, to re-upload when going online, to report
        /// in HasUploadingStatesDocuments, and to hold back from check-in.
        /// </summary>
        private readonly EchoingFileState[] uploadingStates = new[]
            {
                 EchoingFileState.OnHold,
                 EchoingFileState.TooBigForUpload,
                 EchoingFileState.UploadingById,
                 EchoingFileState.UploadingByIdAndForcedProfiling
            };

        /// <summary>
        /// Every EchoingFileState value, filled in the constructor through Enum.GetValues, so echo
        /// records can be read regardless of their state.
        /// </summary>
        private readonly EchoingFileState[] allStates;

        /// <summary>
        /// Check-in results after which Checkin releases the local cached document through
        /// fileCacheManager.ReleaseDocument; any other successful result keeps the local copy.
        /// </summary>
        private readonly CheckinResult[] releaseCheckinResults =
            {
                CheckinResult.ReleasedFile,
                CheckinResult.ReleasedContainerAndFileWasNotOfficial,
                CheckinResult.ReleasedFileAndContainerAlreadyReleased
            };

        /// <summary>
        /// Extensions compared case-insensitively against the document's extension in
        /// ObtainDocument; a match turns Obtain, OpenReadOnly and SendOriginalAsAttachment into
        /// OpenForNonEditing, so no checkout is taken.
        /// </summary>
        private readonly string[] doNotCheckoutExtensions =
            {
                ".rtf",
                ".txt",
                ".mp3",
                ".ndmm"
            };

        /// <summary>
        /// Serializes SwitchToOffline, SwitchToOnline and StartExtensibilityClientUploads, so an
        /// online pass that starts uploads cannot overlap an offline switch that stops them.
        /// </summary>
        private readonly object offlineOnlineSwitchlocker = new object();

        /// <summary>
        /// Per-user cache folder built in Start from WorkFolder and the user id; reset to null in
        /// Stop.
        /// </summary>
        private string currentCacheFolder;

        /// <summary>
        /// Changed only through SetState, which also announces the change; read through State.
        /// </summary>
        private EchoingState state;

        /// <summary>
        /// Created in Start, cancelled and disposed in Stop, and disposed again in Dispose if still
        /// present.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Copy of the source's token taken in Start; the event handlers pass it to SwitchToOnline.
        /// After Stop it still holds the cancelled token, so loops guarded by it end early.
        /// </summary>
        private CancellationToken cancellationToken;

        /// <summary>
        /// Id of the signed-in user; null before Start and after Stop. Many methods treat null as
        /// "not running" and return InvalidState or skip work.
        /// </summary>
        private string currentUserId;

        /// <summary>
        /// Set to true at the end of a successful Start and by UnsubscribeDocumentInfoUpdate; Stop
        /// overwrites it with its argument even when it returns early.
        /// </summary>
        private bool isAuthenticationEnabled;

        /// <summary>
        /// Count of document-info update subscribers; UnsubscribeDocumentInfoUpdate clamps it at
        /// zero.
        /// </summary>
        private volatile int documentUpdateCallbackCount;

        private bool isAuthenticated;

        /// <summary>
        /// Volatile because NotifyUserAboutPendingChangesIfOffline reads it outside the switch
        /// lock, while the lock-holding switch methods write it.
        /// </summary>
        private volatile bool isOffline;

        /// <summary>
        /// Raised by OnLogout with the client id, secret and host, before the saved user data is
        /// cleared and Stop runs.
        /// </summary>
        public event EventHandler<OnLogoutEventArgs> RevokeTokensHandler;

        /// <summary>
        /// Root folder combined with the user id in Start to get the per-user cache folder.
        /// </summary>
        public string WorkFolder { get; set; }

        public int ClosedFilesCheckInterval { get; set; }

        public EchoingState State => this.state;

        public bool IsAuthenticationEnabled => this.isAuthenticationEnabled;

        /// <summary>
        /// Read live from the connection monitor on each access, not cached here.
        /// </summary>
        public ConnectionToZentaNorState ConnectionToZentaNorState => this.connectionMonitor.GetCurrentConnectionState();

        public Echoing(
            IFileCacheManager fileCacheManager,
            UploadManager uploadManager,
            IEchoingDataAdapter dataAdapter,
            IZentaNorAdapter zentaNorAdapter,
            IExceptionLogger exceptionLogger,
            IUserAdapter userAdapter,
            ICacheControl cacheControl,
            IAuthenticationStorageAdapter authenticationStorageAdapter,
            IEventStream globalEvents,
            ITaskFactoryHelper taskFactoryHelper,
            IMessageProvider messageProvider,
            ICheckoutManager checkoutManager,
            IDocumentStatusesAdapter documentStatusesAdapter,
            IAddinActivationAdapter addinActivationAdapter,
            IHostSettingsProvider hostSettingsProvider,
            IRenviDexHandOffManager renviDexHandOffManager,
            INdDocumentsBackupManager backupManager,
            IConnectionMonitor connectionMonitor,
            IProfileColumnsHelper profileColumnsHelper,
            ICacheSettings cacheSettings,
            IOpenDocumentsScheduler openDocumentsScheduler,
            IClientData clientData,
            IEnvironmentHelper environmentHelper,
            IFileInfoHelper fileInfoHelper,
            ISplunkEventsPublisher splunkEventsPublisher,
            IDeletedDocumentsAdapter deletedDocumentsAdapter,
            IPredictedDocumentCaching predictedDocumentCaching,
            IExtensibilityDataAdapter extensibilityDataAdapter,
            IEchoingAttachmentsDataAdapter echoingAttachmentsDataAdapter,
            IFileNameFormatingSettings fileNameFormatingSettings,
            IDocumentImportService documentImportService,
            IOfflineModeManager offlineModeManager)
        {
            // Dependencies are only stored here; per-user work starts in Start.
            this.fileCacheManager = fileCacheManager;
            this.uploadManager = uploadManager;
            this.dataAdapter = dataAdapter;
            this.zentaNorAdapter = zentaNorAdapter;
            this.exceptionLogger = exceptionLogger;
            this.userAdapter = userAdapter;
            this.cacheControl = cacheControl;
            this.authenticationStorageAdapter = authenticationStorageAdapter;
            this.globalEvents = globalEvents;
            this.taskFactoryHelper = taskFactoryHelper;
            this.messageProvider = messageProvider;
            this.checkoutManager = checkoutManager;
            this.documentStatusesAdapter = documentStatusesAdapter;
            this.addinActivationAdapter = addinActivationAdapter;
            this.hostSettingsProvider = hostSettingsProvider;
            this.renviDexHandOffManager = renviDexHandOffManager;
            this.backupManager = backupManager;
            this.connectionMonitor = connectionMonitor;
            this.profileColumnsHelper = profileColumnsHelper;
            this.cacheSettings = cacheSettings;
            this.openDocumentsScheduler = openDocumentsScheduler;
            this.clientData = clientData;
            this.environmentHelper = environmentHelper;
            this.fileInfoHelper = fileInfoHelper;
            this.splunkEventsPublisher = splunkEventsPublisher;
            this.deletedDocumentsAdapter = deletedDocumentsAdapter;
            this.predictedDocumentCaching = predictedDocumentCaching;
            this.extensibilityDataAdapter = extensibilityDataAdapter;
            this.echoingAttachmentsDataAdapter = echoingAttachmentsDataAdapter;
            this.fileNameFormatingSettings = fileNameFormatingSettings;
            this.documentImportService = documentImportService;
            this.offlineModeManager = offlineModeManager;

            // Enum.GetValues returns every declared EchoingFileState, so allStates stays complete
            // when states are added.
            this.allStates = (EchoingFileState[])Enum.GetValues(typeof(EchoingFileState));
            // Hand-off extensions are initialized before any upload event can arrive, because the
            // upload handlers query ShouldBeClosedOnCheckIn.
            this.renviDexHandOffManager.InitializeHandOffExtensions();

            // Upload completion events arrive from UploadManager; the event handlers near the end
            // of the class unwrap the sender and forward to the typed handlers.
            this.uploadManager.DocumentUploaded += this.OnDocumentUploaded;
            this.uploadManager.DocumentAttachmentUploaded += this.OnDocumentAttachmentUploaded;
            // SubscribeSafe routes exceptions thrown by these handlers to exceptionLogger instead
            // of ending the subscription.
            this.globalEvents.Of<Messages.LogoutMessage>().SubscribeSafe(this.OnLogoutMessage, exceptionLogger);
            this.globalEvents.Of<Messages.UnauthenticatedMessage>().SubscribeSafe(this.OnUnauthenticated, exceptionLogger);
            this.globalEvents.Of<Messages.OfflineModeChangedMessage>().SubscribeSafe(this.OnOfflineModeChanged, exceptionLogger);
            // Only the Connected state triggers going online; the other states are handled by the
            // next subscription or ignored.
            this.connectionMonitor.ConnectionStateChangedObservable
                .Where(connectionState => connectionState == ConnectionToZentaNorState.Connected)
                .SubscribeSafe(this.OnOnline, exceptionLogger);
            // Both Disconnected and NoInternet count as offline; any other state raises neither
            // handler.
            this.connectionMonitor.ConnectionStateChangedObservable
                .Where(connectionState => connectionState == ConnectionToZentaNorState.Disconnected || connectionState == ConnectionToZentaNorState.NoInternet)
                .SubscribeSafe(this.OnOffline, exceptionLogger);
        }

        /// <summary>
        /// Offline mode chosen by the user. Turning it off goes through SwitchToOnline, which
        /// checks offlineModeManager and the connection state again, so the client stays offline if
        /// either still says so.
        /// </summary>
        private void OnOfflineModeChanged(Messages.OfflineModeChangedMessage message)
        {
            if (message.IsOfflineMode)
            {
                this.SwitchToOffline();
            }
            else
            {
                this.SwitchToOnline(this.cancellationToken);
            }
        }

        /// <summary>
        /// Core upload entry shared by the public Upload overloads, ProcessDocumentClosure and
        /// UploadFile. It returns without doing anything for a null record or one deleted locally,
        /// deleted from the server, or removed by the DLP policy. Otherwise it builds the upload
        /// object, protects the file name, moves the record into a pending state and hands it to
        /// EnqueueDocumentUpload.
        /// </summary>
        private void Upload(DocumentEchoInfo document, bool addToRecent, bool persistLastModified, bool retryUploads, bool logOverwriteAction, string originalDocumentName, ClientContext context, bool deleteIfFailed = false, int? previousOfficialVersion = null, bool setOfficial = false, bool tryToWaitForFileUnlockingOnUpload = false)
        {
            if (document == null || document.State == EchoingFileState.DeletedLocally || document.State == EchoingFileState.DeletedFromZentaNor ||
                document.IsFileDeletedByDLP)
            {
                return;
            }

            var localPath = document.LocalFileName;

            try
            {
                var ownerId = document.UserId;
                // Message-type files are flagged on the upload object; DeleteIfNeeded also uses
                // the same check to delete the server shell of a message that fails to upload.
                var isMessageExtension =
                    FileNameNormalization.IsMessageExtension(Path.GetExtension(document.LocalFileName));

                var uploadObject = new DocumentUploadObject(
                    ownerId,
                    document.Id,
                    document.Version,
                    document.VersionLabel,
                    addToRecent,
                    document.LocalFileName,
                    persistLastModified,
                    isMessageExtension,
                    retryUploads && !string.Equals(Path.GetExtension(document.LocalFileName), ".eml"),
                    document.NdDocumentEchoInfo.Cabinet,
                    context,
                    deleteIfFailed)
                {
                    LogOverwriteAction = logOverwriteAction,
                    OriginalDocumentName = originalDocumentName,
                    PreviousOfficialVersion = previousOfficialVersion,
                    SetOfficial = setOfficial,
                    TryToWaitForFileUnlockingOnUpload = tryToWaitForFileUnlockingOnUpload
                };

                // The name is protected before the state changes, so IsQueuedOrProtected already
                // reports the file while it is being queued; both failure paths below release the
                // protection.
                this.uploadManager.ProtectFileName(document.LocalFileName);
                // Remembered so EnqueueDocumentUpload can restore the record if the queue refuses
                // the object.
                var beforeUploadState = document.State;

                this.dataAdapter.UpdateAccessed(ownerId, localPath, DateTime.Now);

                // ObtainedForNonEditing records keep their state. Others become OnHold when
                // addToRecent is set, which is one of uploadingStates, so the file is picked up
                // again by SwitchToOnline if the upload never completes.
                if (document.State != EchoingFileState.ObtainedForNonEditing)
                {
                    var beforeUploadingState = addToRecent ? EchoingFileState.OnHold : EchoingFileState.ObtainedForNonEditing;

                    this.dataAdapter.UpdateState(ownerId, localPath, beforeUploadingState);
                }

                // False means the owner is not the current user; the file is then unprotected
                // because nothing will finish the upload and release it.
                bool uploadWasEnqueued = this.EnqueueDocumentUpload(ownerId, document, localPath, uploadObject, beforeUploadState);

                if (!uploadWasEnqueued)
                {
                    this.uploadManager.UnprotectFileName(document.LocalFileName);
                }
            }
            catch
            {
                this.uploadManager.UnprotectFileName(document.LocalFileName);
                throw;
            }
            finally
            {
                // Runs after success or failure: with no signed-in user, UploadOnLogoutMessage is
                // pushed.
                if (string.IsNullOrEmpty(this.currentUserId))
                {
                    this.globalEvents.Push(new Messages.UploadOnLogoutMessage());
                }
            }
        }

        /// <summary>
        /// Enqueues only for the current user. If UploadManager.Enqueue refuses the object, the
        /// record returns to beforeUploadState. The return value reports only whether the owner
        /// matched, not whether the queue took the object. Example: a record owned by another user,
        /// or any record after Stop set currentUserId to null, gives false.
        /// </summary>
        private bool EnqueueDocumentUpload(string userId, DocumentEchoInfo document, string localPath, DocumentUploadObject uo, EchoingFileState beforeUploadState)
        {
            if (userId == this.currentUserId)
            {
                if (this.uploadManager.Enqueue(uo))
                {
                    // Benchmark event with an "Unknown" document id when the record has no server
                    // document details.
                    if (this.environmentHelper.IsPerformanceMetricsEnabled)
                    {
                        this.splunkEventsPublisher.LogTimeBenchmarkForAction(
                            TargetProcessInfo.GetSnapshot(),
                            new TimeBenchmarkContent
                            {
                                Action = "Upload received",
                                DocumentId = document.NdDocumentEchoInfo?.Identifier ?? "Unknown",
                                DocumentVersion = document.Version,
                                EnvelopeId = document.Id,
                                IsEchoingClientEnabled = true,
                                Place = "EchoingClient",
                                UtcTicks = DateTime.UtcNow.Ticks,
                                RepositoryId = document.NdDocumentEchoInfo?.RepositoryId
                            });
                    }

                    // A file queued while offline gets the same pending-upload warning that
                    // SwitchToOffline shows for files that were already pending.
                    this.NotifyUserAboutPendingChangesIfOffline(uo);
                }
                else
                {
                    this.dataAdapter.UpdateState(userId, localPath, beforeUploadState);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows the pending-upload warning only while offline. Document uploads include version
        /// and label in the warning; any other upload object is treated as an attachment upload
        /// object and warned about by name and extension only.
        /// </summary>
        private void NotifyUserAboutPendingChangesIfOffline(BaseUploadObject uploadObject)
        {
            if (!this.isOffline)
            {
                return;
            }

            if (uploadObject is DocumentUploadObject documentUploadObject)
            {
                this.PushPendingUploadWarning(
                    FileNameNormalization.GetFileNameWithoutDot(documentUploadObject.FullFileName),
                       FileNameNormalization.GetFileExtensionWithoutDot(documentUploadObject.FullFileName),
                       documentUploadObject.Version,
                       documentUploadObject.VersionLabel);
            }
            else
            {
                var documentAttachmentUploadObject = uploadObject as DocumentAttachmentUploadObject;
                this.PushPendingUploadWarning(
                    FileNameNormalization.GetFileNameWithoutDot(documentAttachmentUploadObject.FullFileName),
                       FileNameNormalization.GetFileExtensionWithoutDot(documentAttachmentUploadObject.FullFileName));
            }
        }

        /// <summary>
        /// Runs the action and logs any exception instead of propagating it, so a failing step
        /// inside a background or switch sequence does not stop the steps that follow it.
        /// </summary>
        private void ProcessSafe(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception e)
            {
                this.exceptionLogger.Log(e);
            }
        }

        /// <summary>
        /// Completion handler for document uploads. It loads the echo record for the uploaded
        /// version, updates its state and timestamps, or on failure builds a user message (with a
        /// backup when asked), then pushes one status notification for failures. The finally block
        /// deletes failed shells when required and checks the file in, whatever happened before.
        /// </summary>
        private void OnDocumentUploaded(DocumentSaveArgs<DocumentUploadObject, StorageItemInfo> args)
        {
            NotificationStatus? status = null;
            string message = null;
            string backupFileName = null;

            OperationResult<StorageItemInfo> operationResult = args.OperationResult;
            string documentId = args.UploadObject.Id;
            string localFileName = args.UploadObject.FullFileName;
            string ownerUserId = args.UploadObject.UserId;

            bool isUploadOmitted = args.UploadObject.WasUploadOmitted;

            try
            {
                // The record can be missing (FirstOrDefault gives null); the Successful branch
                // then skips all updates.
                var echoInfo = this.dataAdapter.ReadByIdAndVersion(ownerUserId, documentId, args.UploadObject.UploadedVersion).FirstOrDefault();

                // Uploads made under an extensibility client context remove that record's task
                // queue item whatever the outcome.
                if (args.UploadObject.ClientContext != null)
                {
                    echoInfo.NullCheck(x =>
                    {
                        this.extensibilityDataAdapter.DeleteTaskQueueItem(x.Id, args.UploadObject.UserId);
                    });
                }

                switch (operationResult.Status)
                {
                    case OperationStatus.Successful:
                        if (echoInfo == null)
                        {
                            break;
                        }

                        // If the same file was queued or protected again meanwhile, the record
                        // stays OnHold so it is still counted as pending; otherwise it becomes
                        // UpdatedOnZentaNor.
                        EchoingFileState uploadEchoState = this.uploadManager.IsQueuedOrProtected(localFileName) ? EchoingFileState.OnHold : EchoingFileState.UpdatedOnZentaNor;

                        // With a server result, the server's LastModified and the local write
                        // ticks are stored together with the checksum. Guard throws when
                        // LastModified is null; the finally block still runs.
                        if (operationResult.Result != null)
                        {
                            Guard.ArgumentNotNull(operationResult.Result.LastModified, "operationResult.Result.LastModified");

                            this.dataAdapter.UpdateLastModified(
                                ownerUserId,
                                localFileName,
                                uploadEchoState,
                                operationResult.Result.LastModified.Value,
                                args.UploadObject.WriteTimeTicks.Value);

                            this.dataAdapter.UpdateMatchChecksum(
                                ownerUserId,
                                localFileName,
                                operationResult.Result.Checksum);

                            if (args.UploadObject.IsVersionCreated && !args.UploadObject.IsCreatedVersionOfficial)
                            {
                                // Shown on a separate task so the upload event handler does not
                                // wait for the message.
                                this.taskFactoryHelper.StartNew(() =>
                                {
                                    this.messageProvider.ShowInformation(args.UploadObject.UnofficialVersionCreatedMessage, true);
                                });
                            }
                        }
                        else if (!isUploadOmitted)
                        {
                            this.dataAdapter.UpdateState(
                                ownerUserId,
                                localFileName,
                                uploadEchoState);
                        }

                        if (args.UploadObject.LogOverwriteAction)
                        {
                            // The log action records the replaced name without its extension.
                            this.zentaNorAdapter.RegisterDocumentSavedLogAction(
                                documentId,
                                $"Save: Replaced with \"{Path.GetFileNameWithoutExtension(args.UploadObject.OriginalDocumentName)}\"");
                        }

                        break;

                    // InvalidState shows nothing, but the finally block still runs DeleteIfNeeded
                    // and Checkin.
                    case OperationStatus.InvalidState:
                        break;

                    // Failure path. Size and zero-byte failures get their own messages. When the
                    // upload object asks for a backup and the file exists, the backup's name goes
                    // into the message. Otherwise the backup write ticks are recorded against the
                    // local file itself, and the message names the file without id and version.
                    default:

                        if (operationResult.Status == OperationStatus.SigningFailed)
                        {
                            message = Common.Properties.Resources.FileTooBigUploadErrorMessage;
                        }
                        else if (operationResult.Status == OperationStatus.ZeroBytesDocument)
                        {
                            message = Common.Properties.Resources.ZeroBytesFileUploadErrorMessage;
                        }
                        else if (args.UploadObject.DoBackup)
                        {
                            if (File.Exists(localFileName))
                            {
                                backupFileName =
                                    this.backupManager.BackupFileIfHasNotUploadedChanges(echoInfo, false, false);
                                // Only the last folder segment is shown for conflicts; for example
                                // a backup at C:\cache\backup\report.docx gives "backup", and the
                                // non-conflict message uses "report.docx".
                                var currentFolder =
                                    Path.GetDirectoryName(backupFileName).Split(Path.DirectorySeparatorChar).Last();
                                var currentFilename = Path.GetFileName(backupFileName);

                                message = operationResult.Status == OperationStatus.Conflict
                                              ? string.Format(Properties.Resources.CheckoutConflictSaveError, currentFolder)
                                              : string.Format(Properties.Resources.SaveError, currentFilename);
                            }
                            else
                            {
                                message = Properties.Resources.FileNotFoundError;
                            }
                        }
                        else
                        {
                            this.dataAdapter.UpdateBackupWriteTicks(ownerUserId, localFileName, args.UploadObject.WriteTimeTicks.Value, localFileName);

                            var outlookDisplayName = FileNameNormalization.GetFileNameWithoutIdAndVersion(localFileName);
                            message = string.Format(Properties.Resources.SaveErrorOutlook, outlookDisplayName);
                        }

                        // After a failure the record is set to UpdatedOnZentaNor, which is not one
                        // of uploadingStates, so SwitchToOnline does not retry it; a file queued
                        // again keeps its pending state.
                        if (echoInfo != null && !this.uploadManager.IsQueuedOrProtected(localFileName))
                        {
                            this.dataAdapter.UpdateState(ownerUserId, localFileName, EchoingFileState.UpdatedOnZentaNor);
                        }

                        // Server-side and size problems are reported as Info and the rest as
                        // Warning; for example Conflict gives Warning and ZeroBytesDocument gives
                        // Info.
                        status = operationResult.Status == OperationStatus.Unknown || operationResult.Status == OperationStatus.TooBigForV1 || operationResult.Status == OperationStatus.AuthorizationRevoked || operationResult.Status == OperationStatus.SigningFailed || operationResult.Status == OperationStatus.ZeroBytesDocument || operationResult.Status == OperationStatus.UnknownEntity
                                     ? NotificationStatus.Info
                                     : NotificationStatus.Warning;

                        // The logged entry pairs the server-side reason with the text shown to the
                        // user; Conflict logs the "no longer checked out" text instead of the
                        // server status message.
                        var errorMessage = operationResult.Status == OperationStatus.Conflict
                                               ? Properties.Resources.NotificationNoLongerCheckout
                                               : operationResult.StatusMessage;

                        this.exceptionLogger.Log(
                            new Exception(
                                $"Handle, when document with changes already saved and uploaded to the server.{Environment.NewLine}Error Message:{Environment.NewLine}{errorMessage}{Environment.NewLine}Shown Message:{Environment.NewLine}{message}"));
                        break;
                }

                // status is set only on the failure branch, so successful and InvalidState uploads
                // push no status notification here.
                if (status != null)
                {
                    var docName = FileNameNormalization.GetFileNameWithoutIdAndVersion(localFileName);
                    this.globalEvents.Push(
                        new Messages.DocumentStatusMessage
                        {
                            Model = new NotifyStatusModel
                            {
                                Id = args.UploadObject.Id,
                                Name = Path.GetFileNameWithoutExtension(docName),
                                Extension = FileNameNormalization.GetFileExtensionWithoutDot(localFileName),
                                IsVersionSpecific = true,
                                IsTopMostWindow = true,
                                Message = message,
                                Status = status.Value,
                                Version = args.UploadObject.Version,
                                VersionLabel = args.UploadObject.VersionLabel,
                                BackupFileName = backupFileName
                            }
                        });
                }
            }
            finally
            {
                // The finally block runs even if reading the record or updating state throws, so
                // shells are cleaned up and the check-in is attempted in every case.
                TracingHelper.WriteIfEnabled($"OnDocumentUploaded finally block. DocumentId: {args.UploadObject?.Id}; Version: {args.UploadObject?.Version}; Local file name: {localFileName}; Operation status: {operationResult.Status}");
                this.DeleteIfNeeded(operationResult.IsSuccessful, args.UploadObject, localFileName);
                // The check-in closes the document when the hand-off manager says files with this
                // extension should be closed on check-in.
                this.Checkin(
                    localFileName,
                    this.renviDexHandOffManager.ShouldBeClosedOnCheckIn(FileNameNormalization.GetFileExtensionWithoutDot(localFileName)));
            }
        }

        /// <summary>
        /// On failure, when the upload asked for it or the file is a message type, the server shell
        /// is deleted: the whole document for version 1, only that version otherwise (restoring
        /// previousOfficialVersion first). Example: a failed upload of version 3 with previous
        /// official 2 deletes version 3 and sets 2 official.
        /// </summary>
        private void DeleteIfNeeded(bool isOperationSuccessful, DocumentUploadObject uploadObject, string localFileName)
        {
            if (!isOperationSuccessful && (uploadObject.DeleteIfFailed || FileNameNormalization.IsMessageExtension(Path.GetExtension(localFileName))))
            {
                OperationResult result;
                if (uploadObject.Version == 1)
                {
                    result = this.DeleteDocumentShell(uploadObject.Id);
                }
                else
                {
                    result = this.DeleteVersionShell(uploadObject.Id, uploadObject.Version, localFileName, uploadObject.PreviousOfficialVersion);
                }

                // Only a successful shell deletion is announced and recorded in the
                // deleted-documents list.
                if (result.IsSuccessful)
                {
                    this.globalEvents.Push(new Messages.DocumentUploadedMessage { IsSuccessful = false, IsDeleted = true, DocumentId = uploadObject.Id, DocumentVersion = uploadObject.Version, LocalFileName = localFileName });
                    this.deletedDocumentsAdapter.AddDocument(localFileName);
                }
            }

            // Success is announced and the file is removed from the deleted-documents list.
            if (isOperationSuccessful)
            {
                this.globalEvents.Push(new Messages.DocumentUploadedMessage { IsSuccessful = true, DocumentId = uploadObject.Id, DocumentVersion = uploadObject.Version, LocalFileName = localFileName });
                this.deletedDocumentsAdapter.RemoveDocument(localFileName);
            }
        }

        /// <summary>
        /// Completion handler for attachment uploads. It acts on the SaveStatus stored on the
        /// attachment record rather than on the operation status: Uploaded announces success,
        /// UploadFailed backs up and announces the failure with a message chosen by operation
        /// status, and other states do nothing. Afterwards the attachment is released when its
        /// extension should be closed on check-in.
        /// </summary>
        private void OnDocumentAttachmentUploaded(DocumentSaveArgs<DocumentAttachmentUploadObject, DocumentAttachment> args)
        {
            string fileFullName = args.UploadObject.FullFileName;
            string attachmentNameWithExtension = args.UploadObject.AttachmentNameWithExtension;
            string attachmentOwnerUserId = args.UploadObject.UserId;

            var docAttachment = this.echoingAttachmentsDataAdapter.ReadDocumentAttachment(fileFullName);

            switch (docAttachment.SaveStatus)
            {
                case SaveStatus.Uploaded:
                    if (this.environmentHelper.IsPerformanceMetricsEnabled)
                    {
                        this.splunkEventsPublisher.LogTimeBenchmarkForAction(
                            TargetProcessInfo.GetSnapshot(),
                            new TimeBenchmarkContent
                            {
                                Action = "Upload attachment completed",
                                DocumentId = docAttachment.DocumentId,
                                DocumentVersion = 0,
                                EnvelopeId = "Unknown",
                                IsEchoingClientEnabled = true,
                                Place = "EchoingClient",
                                UtcTicks = DateTime.UtcNow.Ticks,
                                RepositoryId = this.dataAdapter.GetNdDocument(docAttachment.DocumentId)?.RepositoryId
                            });
                    }

                    this.globalEvents.Push(new Messages.UploadDocumentAttachmentMessage(attachmentNameWithExtension, fileFullName, docAttachment.SaveStatus));
                    break;
                case SaveStatus.UploadFailed:
                    // Size and zero-byte failures are not backed up, so backupFileName stays null;
                    // their messages below do not use it.
                    var backupFileName = args.OperationResult.Status != OperationStatus.SigningFailed
                        && args.OperationResult.Status != OperationStatus.ZeroBytesDocument
                              ? this.backupManager.BackupDocumentAttachment(docAttachment) : null;

                    // The backup event is logged only when a backup file was actually produced.
                    if (this.environmentHelper.IsSplunkTracingEnabled && !string.IsNullOrEmpty(backupFileName))
                    {
                        this.splunkEventsPublisher.LogLocalBackupFileCreated(
                            TargetProcessInfo.GetSnapshot(),
                            new LocalBackupFileCreated
                            {
                                DocumentId = "Unknown",
                                EnvelopeId = args.UploadObject.DocumentId,
                                FileType = BackupFileType.Original.ToString(),
                                AttachmentType = args.UploadObject.AttachmentType ?? "ndComparison"
                            });
                    }

                    var message = string.Empty;
                    switch (args.OperationResult.Status)
                    {
                        case OperationStatus.SigningFailed:
                            message = Common.Properties.Resources.FileTooBigUploadErrorMessage;
                            break;
                        case OperationStatus.ZeroBytesDocument:
                            message = Common.Properties.Resources.ZeroBytesFileUploadErrorMessage;
                            break;
                        // A claimed parent document gets the locked-document message naming the
                        // backup file.
                        case OperationStatus.AlreadyClaimed:
                            message = string.Format(Properties.Resources.DocumentForAttachmentIsLockedUploadErrorMessage, Path.GetFileName(backupFileName));
                            break;
                        default:
                            message = string.Format(Properties.Resources.SaveError, Path.GetFileName(backupFileName));
                            break;
                    }

                    this.globalEvents.Push(new Messages.UploadDocumentAttachmentMessage(attachmentNameWithExtension, fileFullName, docAttachment.SaveStatus)
                    {
                        BackupFileName = backupFileName,
                        SaveFailedMessage = message
                    });
                    break;
                case SaveStatus.Created:
                    break;
                case SaveStatus.Changed:
                    break;
                default:
                    break;
            }

            // Same close rule as for documents; the attachment is released regardless of upload
            // outcome.
            if (this.renviDexHandOffManager.ShouldBeClosedOnCheckIn(FileNameNormalization.GetFileExtensionWithoutDot(fileFullName)))
            {
                this.fileCacheManager.ReleaseDocumentAttachment(docAttachment, true);
            }
        }

        /// <summary>
        /// Pushes EchoingStateMessage and writes a journal record only on a real change, so
        /// repeated calls with the same state are silent.
        /// </summary>
        private void SetState(EchoingState value)
        {
            if (this.state != value)
            {
                this.state = value;
                this.globalEvents.Push(new Messages.EchoingStateMessage { State = value });
                JournalHelper.AddRecord(JournalActions.Echoing(value), this.currentUserId);
            }
        }

        /// <summary>
        /// Goes offline once: the isOffline check inside the lock makes repeated disconnect events
        /// no-ops. It clears cached items, pauses import and stops the upload manager on
        /// long-running tasks that are not awaited, then warns about every pending document and
        /// attachment of the current user.
        /// </summary>
        private void SwitchToOffline()
        {
            lock (this.offlineOnlineSwitchlocker)
            {
                if (!this.isOffline)
                {
                    this.isOffline = true;

                    this.globalEvents.Push(new Messages.OnlineStateChangedMessage { IsOnline = false });

                    this.cacheControl.ClearCachedItems();

                    JournalHelper.AddRecord("Application goes offline", this.currentUserId);

                    this.taskFactoryHelper.StartNew(
                        () =>
                        {
                            this.documentImportService.Pause();
                        },
                        TaskCreationOptions.LongRunning);

                    this.taskFactoryHelper.StartNew(
                        () =>
                        {
                            this.uploadManager.Stop();
                        },
                        TaskCreationOptions.LongRunning);

                    // Each pending document gets its own warning with version details; attachments
                    // follow with name and extension only.
                    foreach (DocumentEchoInfo documentEchoInfo in this.dataAdapter.ReadAllWithoutNestedProperties(this.currentUserId, this.uploadingStates))
                    {
                        this.PushPendingUploadWarning(
                         FileNameNormalization.GetFileNameWithoutDot(documentEchoInfo.LocalFileName),
                         FileNameNormalization.GetFileExtensionWithoutDot(documentEchoInfo.LocalFileName),
                         documentEchoInfo.Version,
                         documentEchoInfo.VersionLabel);
                    }

                    foreach (DocumentAttachmentEchoInfo attachmentEchoInfo in this.echoingAttachmentsDataAdapter.ReadAllAttachments(this.currentUserId, this.uploadingStates))
                    {
                        this.PushPendingUploadWarning(
                        attachmentEchoInfo.Name,
                        attachmentEchoInfo.Extension);
                    }
                }
            }
        }

        /// <summary>
        /// Every pending-upload warning uses the same connection-lost text and Warning status;
        /// version fields stay null for attachments.
        /// </summary>
        private void PushPendingUploadWarning(string documentName, string extension, int? version = null, string versionLabel = null)
        {
            var model = new NotifyStatusModel
            {
                Name = documentName,
                Extension = extension,
                IsVersionSpecific = true,
                Version = version,
                VersionLabel = versionLabel,
                Status = NotificationStatus.Warning,
                Message = Resources.ConnectionToZentaNorLost
            };

            this.globalEvents.Push(new Messages.DocumentStatusMessage { Model = model });
        }

        /// <summary>
        /// Goes online only from the offline state. The OnlineStateChangedMessage is pushed first,
        /// but isOffline is cleared only when offline mode is off and the monitor does not report
        /// NoInternet. It then reconciles stored records and checkouts, restarts uploads, re-queues
        /// pending files and resumes scheduling and import. Start sets isOffline to true first so
        /// that this full pass runs at startup.
        /// </summary>
        private void SwitchToOnline(CancellationToken token)
        {
            lock (this.offlineOnlineSwitchlocker)
            {
                if (!this.isOffline)
                {
                    return;
                }

                this.globalEvents.Push(new Messages.OnlineStateChangedMessage { IsOnline = true });

                if (!this.offlineModeManager.IsOfflineMode() && this.connectionMonitor.GetCurrentConnectionState() != ConnectionToZentaNorState.NoInternet)
                {
                    this.isOffline = false;

                    JournalHelper.AddRecord("Application goes online", this.currentUserId);

                    // Cabinet data is loaded on a long-running task and does not hold up the rest
                    // of the online pass; its exceptions are logged by ProcessSafe.
                    if (this.cacheSettings.LoadOnStart)
                    {
                        this.taskFactoryHelper.StartNew(
                            () => this.ProcessSafe(() => this.CacheCabinetsData(token)),
                            TaskCreationOptions.LongRunning);
                    }

                    List<DocumentEchoInfo> allRegisteredFiles = null;
                    List<DocumentAttachmentEchoInfo> notUploadedAttachmentsFiles = null;

                    // If a read here throws, ProcessSafe logs it and the lists can stay null; the
                    // upload steps below also run inside ProcessSafe, so that error is logged too.
                    this.ProcessSafe(() =>
                    {
                        // Read once so every call in this block uses the same user id.
                        var currentUserId = this.currentUserId;
                        allRegisteredFiles = this.dataAdapter.ReadAllWithoutNestedProperties(currentUserId, this.allStates).ToList();

                        // Attachments are kept only if pending and still on disk; TakeWhile stops
                        // collecting at the first item seen after cancellation.
                        notUploadedAttachmentsFiles = this.echoingAttachmentsDataAdapter.ReadAllAttachments(currentUserId, this.uploadingStates)
                                                          .Where(info => File.Exists(info.LocalFileName))
                                                          .TakeWhile(info => !token.IsCancellationRequested).ToList();

                        // Records of documents deleted from the server are removed from the store
                        // before the checkout reconciliation.
                        var documentIdActions = allRegisteredFiles
                                                .Where(info => info.State == EchoingFileState.DeletedFromZentaNor)
                                                .TakeWhile(info => !token.IsCancellationRequested);

                        foreach (var documentIdAction in documentIdActions)
                        {
                            this.dataAdapter.Delete(currentUserId, documentIdAction.LocalFileName);
                        }

                        var checkoutRecords = this.dataAdapter.ReadAllCheckoutRecords(currentUserId).ToList();

                        // The deleted records are excluded so the reconciliation sees only records
                        // still in use.
                        var allFilesToBeChecked =
                            allRegisteredFiles.Except(documentIdActions).ToList();

                        // Checkout records without a matching echo record are checked in here,
                        // which can change checkout status on the server, so it runs before
                        // uploads start.
                        this.CheckinDocumentsWithoutEchoRecordsAndStuckedEmails(allFilesToBeChecked, checkoutRecords, token);
                    });

                    // A cancelled token (for example after Stop) leaves the upload manager,
                    // scheduler and import stopped.
                    if (!token.IsCancellationRequested)
                    {
                        this.uploadManager.Start();

                        // As this mechanism resets user checkout status in ZentaNor
                        // we need to synchronize it with the application cache
                        // before performing other online activities
                        this.UploadDocumentCollection(allRegisteredFiles, token);
                        this.UploadDocumentAttachmentsCollection(notUploadedAttachmentsFiles, token);

                        this.openDocumentsScheduler.Start();
                        this.documentImportService.Resume();
                    }
                }
            }
        }

        /// <summary>
        /// Loads the user's cabinets, then their info, then extended info. It returns early on
        /// cancellation or when the first load gives no result. Profile columns are loaded only
        /// when the info load succeeded. The extended-info load runs whenever the first load gave a
        /// result, even if cancellation came after it.
        /// </summary>
        private void CacheCabinetsData(CancellationToken token)
        {
            var cabinetsRoot =
                this.cacheControl.LoadUserCabinets(token);

            if (token.IsCancellationRequested || !cabinetsRoot.HasResult)
            {
                return;
            }

            var cabinetsOperationResult =
                this.cacheControl.LoadCabinetsInfo(
                     cabinetsRoot.Result,
                     token);

            if (!token.IsCancellationRequested)
            {
                if (cabinetsOperationResult.IsSuccessful)
                {
                    this.profileColumnsHelper.GetSelectedProfileColumns(
                        CustomColumnsViewType.Tree,
                        VersionCustomColumnType.Document,
                        true,
                        false);
                }
            }

            this.cacheControl.LoadCabinetsExtendedInfo(
                cabinetsRoot.Result,
                token);
        }

        /// <summary>
        /// Chooses the loading-notification text for an obtain mode; every mode not listed, Obtain
        /// included, gets the download-and-checkout text.
        /// </summary>
        private string GetObtainDocumentMessage(ObtainDocumentMode obtainDocumentMode)
        {
            switch (obtainDocumentMode)
            {
                case ObtainDocumentMode.OpenReadOnly:
                    return Resources.DownloadReadonly;
                case ObtainDocumentMode.DownloadNotSupportedExtension:
                case ObtainDocumentMode.DownloadNotSupportedExtensionReadOnly:
                    return Resources.DownloadNotSupportedExtension;
                case ObtainDocumentMode.SendOriginalAsAttachment:
                    return Resources.DownloadToEmail;
                default:
                    return Resources.DownloadAndCheckout;
            }
        }

        /// <summary>
        /// Fetches user info from the server and chains SaveCurrentUserData onto that result
        /// through ContinueWith.
        /// </summary>
        public OperationResult<bool> ObtainAndSaveCurrentUserInfo()
        {
            return this.zentaNorAdapter.GetUserInfo().ContinueWith(
                info => this.userAdapter.SaveCurrentUserData(info));
        }

        /// <summary>
        /// Re-queues pending documents that are not DLP-deleted and still exist on disk. Host
        /// settings are read once for the whole pass. TakeWhile stops at the first document seen
        /// after cancellation.
        /// </summary>
        private void UploadDocumentCollection(List<DocumentEchoInfo> document, CancellationToken token)
        {
            this.ProcessSafe(
                () =>
                {
                    var hostInfo = this.hostSettingsProvider.GetCurrentSettings();

                    var documentsToUpload = document
                        .Where(info => this.uploadingStates.Contains(info.State)
                                       && !info.IsFileDeletedByDLP
                                       && File.Exists(info.LocalFileName))
                        .TakeWhile(info => !token.IsCancellationRequested);

                    foreach (var documentToUpload in documentsToUpload)
                    {
                        this.StartUploadForDocument(documentToUpload, hostInfo);
                    }
                });
        }

        /// <summary>
        /// Reconciles checkout records against echo records. A checkout with no record of the same
        /// id and version is checked in and closed through the checkout manager. A message already
        /// uploaded, or a DLP-deleted file, is checked in through Checkin with close. After
        /// cancellation the loop skips every remaining item.
        /// </summary>
        private void CheckinDocumentsWithoutEchoRecordsAndStuckedEmails(List<DocumentEchoInfo> documents, List<CheckedOutDocInfo> checkedOutDocInfos, CancellationToken token)
        {
            this.ProcessSafe(
                () =>
                {
                    if (checkedOutDocInfos == null || documents == null)
                    {
                        return;
                    }

                    foreach (var checkedOutInfo in checkedOutDocInfos)
                    {
                        if (token.IsCancellationRequested)
                        {
                            continue;
                        }

                        var documentEchoInfo = documents.FirstOrDefault(
                            echoInfo => echoInfo.Id == checkedOutInfo.DocumentId && echoInfo.Version == checkedOutInfo.Version);

                        if (documentEchoInfo == null)
                        {
                            this.checkoutManager.Checkin(checkedOutInfo.DocumentId, checkedOutInfo.Version, checkedOutInfo.UserId, true);
                        }
                        else if ((FileNameNormalization.IsMessageExtension(Path.GetExtension(documentEchoInfo.LocalFileName)) && documentEchoInfo.State == EchoingFileState.UpdatedOnZentaNor)
                                || documentEchoInfo.IsFileDeletedByDLP)
                        {
                            this.Checkin(documentEchoInfo.LocalFileName, true);
                        }
                    }
                });
        }

        /// <summary>
        /// Uploads only the newest pending attachment of each document, by CreatedUtcTicks; older
        /// ones are backed up and marked UploadFailed. Example: three pending attachments of one
        /// document with ticks 10, 20 and 30 upload the one with 30 and back up the other two.
        /// </summary>
        private void UploadDocumentAttachmentsCollection(List<DocumentAttachmentEchoInfo> attachmentsToUpload, CancellationToken token)
        {
            this.ProcessSafe(() =>
            {
                var notUploadedAttachments = attachmentsToUpload
                           .Where(info => File.Exists(info.LocalFileName))
                           .GroupBy(i => i.DocumentId)
                           .TakeWhile(info => !token.IsCancellationRequested);

                foreach (var attachmentsGroupedByDocument in notUploadedAttachments)
                {
                    var attachmentWithLatestTimestamp = attachmentsGroupedByDocument.OrderByDescending(i => i.CreatedUtcTicks).FirstOrDefault();

                    this.UploadDocumentAttachment(attachmentWithLatestTimestamp);

                    var attachmentsWithClosingEvent = new List<DocumentAttachmentEchoInfo>();
                    attachmentsWithClosingEvent.Add(attachmentWithLatestTimestamp);

                    foreach (var attachment in attachmentsGroupedByDocument.Except(attachmentsWithClosingEvent))
                    {
                        this.backupManager.BackupDocumentAttachment(attachment);
                        this.echoingAttachmentsDataAdapter.UpdateAttachmentSaveState(attachment.LocalFileName, SaveStatus.UploadFailed);
                    }
                }
            });
        }

        /// <summary>
        /// Re-queues one pending document. If its task queue record names a client other than the
        /// host's, the upload runs under that client's credentials, and it is skipped when no token
        /// is stored for that client. Records obtained for non-editing are not added to recents and
        /// are queued with deleteIfFailed set.
        /// </summary>
        private void StartUploadForDocument(DocumentEchoInfo documentToUpload, HostInfo hostInfo)
        {
            TaskQueueInfo taskQueueInfo = this.extensibilityDataAdapter.GetTaskQueue(
                                   documentToUpload.Id,
                                   documentToUpload.UserId);

            ClientContext clientContext = null;

            // With no task queue record, NullCheck yields false and the upload runs without a
            // client context.
            if (taskQueueInfo.NullCheck(
                i => !string.Equals(i.ClientId, hostInfo.ClientId),
                false))
            {
                if (!this.CheckIfClientIdHasRelatedAuthenticationData(taskQueueInfo.ClientId))
                {
                    return;
                }

                clientContext = new ClientContext
                                    {
                                        ClientId = taskQueueInfo.ClientId,
                                        ClientSecret = taskQueueInfo.ClientSecret
                                    };
            }

            this.Upload(
                       documentToUpload.LocalFileName,
                       documentToUpload.State != EchoingFileState.ObtainedForNonEditing,
                       clientContext,
                       false,
                       true,
                       false,
                       null,
                       documentToUpload.State == EchoingFileState.ObtainedForNonEditing,
                       taskQueueInfo?.SetIsOfficialOnUpload ?? false);
        }

        /// <summary>
        /// A client counts as authenticated when it has a stored access token or a non-blank
        /// refresh token.
        /// </summary>
        private bool CheckIfClientIdHasRelatedAuthenticationData(string clientId)
        {
            return this.authenticationStorageAdapter.GetAccessToken(clientId) != null ||
                   !string.IsNullOrWhiteSpace(this.authenticationStorageAdapter.RetrieveRefreshToken(clientId));
        }

        /// <summary>
        /// Builds the revocation arguments, from the message when present and from the stored
        /// client data otherwise, raises RevokeTokensHandler, clears the saved user and stops. The
        /// add-in flag passed to Stop is true for a plain logout (no message or
        /// ResetAddInsOfflineState true) or when authentication was already enabled.
        /// </summary>
        private void OnLogout(Messages.LogoutMessage message = null)
        {
            //// clientId will be provided if token revocation required, but application should not sign out fully
            var args = new OnLogoutEventArgs
            {
                ClientId = message?.ClientId ?? this.clientData?.GetClientId(),
                ClientSecret = this.clientData?.GetClientSecret(message?.ClientId ?? this.clientData?.GetClientId()),
                Host = message?.HostName ?? null,
            };

            this.RevokeTokensHandler?.Invoke(this, args);

            this.userAdapter.SaveCurrentUserData(null);
            this.Stop((message?.ResetAddInsOfflineState ?? true) || this.IsAuthenticationEnabled);
        }

        /// <summary>
        /// The pushed LogoutMessage is handled by OnLogoutMessage with ResetAddInsOfflineState
        /// false. The direct Stop call then returns early if the state is already Stopped or
        /// StopingInProgress, but it still sets isAuthenticationEnabled.
        /// </summary>
        private void StopOnUnauthenticated()
        {
            this.globalEvents.Push(new Messages.LogoutMessage {ResetAddInsOfflineState = false});
            this.isAuthenticated = false;
            this.Stop(this.IsAuthenticationEnabled);
        }

        /// <summary>
        /// With internet, chooses between the document-opening error (a URL was given) and the
        /// general HTTP error text; with NoInternet it always returns the no-internet text.
        /// </summary>
        private string GetOperationConnectionIssueMessage(string url)
        {
            if (this.connectionMonitor.GetCurrentConnectionState() != ConnectionToZentaNorState.NoInternet)
            {
                return !string.IsNullOrEmpty(url)
                ? Common.Properties.Resources.ErrorMessageForErrorWhileDocumentOpening
                : Common.Properties.Resources.ErrorMessageFor302And500HttpStatuses;
            }
            else
            {
                return Resources.NoInternetMessage;
            }
        }

        /// <summary>
        /// All parameters are optional; the parameterless calls show a generic connection
        /// notification without document details.
        /// </summary>
        private void ShowItemHasNotBeenOpenedMessage(
            string fileNameWithOutExtension = null,
            string extension = null,
            string url = null,
            int? version = null,
            string versionLabel = null,
            bool isVersionSpecific = true)
        {
            this.globalEvents.Push(
                new Messages.DocumentStatusMessage
                {
                    Model = new NotifyStatusModel
                    {
                        Status = NotificationStatus.Info,
                        Name = fileNameWithOutExtension,
                        Extension = extension,
                        IsVersionSpecific = isVersionSpecific,
                        IsTopMostWindow = true,
                        Version = version,
                        VersionLabel = versionLabel,
                        Message = this.GetOperationConnectionIssueMessage(url),
                        Url = url
                    }
                });
        }

        private void ShowEntityNotFoundError()
        {
            var message = Common.Properties.Resources.EntityNotFoundMessage;
            this.messageProvider.ShowError(message);
        }

        /// <summary>
        /// Notification text is the item name, a newline, then the message.
        /// </summary>
        private void ShowRenameNdItemNotification(string documentName, string message)
        {
            globalEvents.Push(
                new Messages.RenameNdItemNotificationMessage
                {
                    NotificationMessage = documentName + Environment.NewLine + message
                });
        }

        /// <summary>
        /// Checks a file in unless it still has pending changes: queued or protected files, and
        /// records in uploading states, are skipped unless DLP-deleted, and Fail is returned. A
        /// successful check-in releases the local copy for release results. Failures map to
        /// notifications: revoked authorization shows an error, InvalidState and
        /// UnrevokedAuthorization stay silent, others show Info. Any other exception is logged and
        /// Fail returned.
        /// </summary>
        private ExtensibilityResult Checkin(string filePath, bool close)
        {
            var result = ExtensibilityResult.Fail;

            // Without a signed-in user no record can be read, so InvalidState is returned at once.
            if (this.currentUserId == null)
            {
                return ExtensibilityResult.InvalidState;
            }

            try
            {
                var documentEchoInfo = this.dataAdapter.Read(
                    this.currentUserId,
                    filePath);

                if (documentEchoInfo == null)
                {
                    return ExtensibilityResult.UnknownEntity;
                }

                if (!(this.uploadManager.IsQueuedOrProtected(documentEchoInfo.LocalFileName)
                      || this.uploadingStates.Contains(documentEchoInfo.State))
                    || documentEchoInfo.IsFileDeletedByDLP)
                {
                    var message = new Messages.DocumentStatusMessage
                    {
                        Model = new NotifyStatusModel
                        {
                            Id = documentEchoInfo.Id,
                            Name = documentEchoInfo.NdDocumentEchoInfo.Name,
                            Status = NotificationStatus.Success,
                            Message = Resources.CheckinSuccessful,
                            IsVersionSpecific = false,
                            IsTopMostWindow = true,
                            Version = documentEchoInfo.Version,
                            VersionLabel = documentEchoInfo.VersionLabel,
                            Url = this.zentaNorAdapter.GetDocumentUrl(documentEchoInfo.NdDocumentEchoInfo.Identifier)
                        }
                    };

                    var showMessage = false;
                    try
                    {
                        var operation =
                            this.checkoutManager.Checkin(
                                documentEchoInfo.Id,
                                documentEchoInfo.Version,
                                this.currentUserId,
                                close);

                        if (operation.IsSuccessful)
                        {
                            // The success notification is shown only for
                            // ReleasedContainerAndFileWasNotOfficial; other successful results
                            // check in silently.
                            showMessage = operation.Result == CheckinResult.ReleasedContainerAndFileWasNotOfficial;

                            if (this.releaseCheckinResults.Contains(operation.Result))
                            {
                                this.fileCacheManager.ReleaseDocument(documentEchoInfo);
                            }

                            result = ExtensibilityResult.Successful;
                        }
                        else if (operation.Status == OperationStatus.AuthorizationRevoked)
                        {
                            message.Model.Message = Resources.CheckInFailedMessage;
                            message.Model.Status = NotificationStatus.Error;
                            showMessage = true;
                        }
                        else if (operation.Status == OperationStatus.InvalidState || operation.Status == OperationStatus.UnrevokedAuthorization)
                        {
                            showMessage = false;
                        }
                        else
                        {
                            message.Model.Message = Resources.CheckInErrorMessage;
                            message.Model.Status = NotificationStatus.Info;
                            showMessage = true;
                        }
                    }
                    catch (NdException e)
                    {
                        message.Model.Message = Resources.CheckInErrorMessage;
                        message.Model.Status = NotificationStatus.Info;

                        showMessage = true;
                        this.exceptionLogger.Log(e);
                        TracingHelper
                            .WriteIfEnabled(
                                "Check in failed with error: '{0}' and code: '{1}'",
                                e.Message,
                                (int)e.StatusCode);
                    }
                    finally
                    {
                        if (showMessage)
                        {
                            this.globalEvents.Push(message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.exceptionLogger.Log(ex);
            }

            return result;
        }

        private void ClearOutdatedEchoRecords(string userId, string echoFolderPath)
        {
            var records = this.dataAdapter.ReadAllWithoutNestedProperties(userId, this.allStates)
                                 .ToList();

            foreach (var record in records)
            {
                if (!string.Equals(Path.GetDirectoryName(record.LocalFileName), echoFolderPath, StringComparison.OrdinalIgnoreCase))
                {
                    this.dataAdapter.Delete(userId, record.LocalFileName);
                }
            }
        }

        /// <summary>
        /// Runs a rename and turns every non-success into Successful(false) after a notification,
        /// so callers read failure from Result rather than Status. InvalidState keeps its status
        /// with a false result and no notification. A mapped status uses its message, while an
        /// unmapped or null result, or an exception, uses generalError.
        /// </summary>
        private OperationResult<bool> ExecuteRenameOperation(
            Func<OperationResult<bool>> renameOperation,
            string originalName,
            string generalError,
            Dictionary<OperationStatus, string> operationResultToErrorMessageMap)
        {
            OperationResult<bool> operationResult;

            try
            {
                operationResult = renameOperation.Invoke();
            }
            catch (Exception ex)
            {
                this.exceptionLogger.Log(ex);
                this.ShowRenameNdItemNotification(originalName, generalError);
                return OperationResult.Successful(false);
            }

            switch (operationResult?.Status)
            {
                case OperationStatus.Successful:
                    return operationResult;
                case OperationStatus.InvalidState:
                    return operationResult.ContinueWith<bool, bool>(result => false);
            }

            if (operationResult != null && operationResultToErrorMessageMap.ContainsKey(operationResult.Status))
            {
                this.ShowRenameNdItemNotification(originalName, operationResultToErrorMessageMap[operationResult.Status]);
            }
            else
            {
                this.ShowRenameNdItemNotification(originalName, generalError);
            }

            return OperationResult.Successful(false);
        }

        /// <summary>
        /// Deletes one version with forced local cleanup. An exception is logged and reported as
        /// Unknown on the initial result. Any failure is logged as a deletion-failure event when
        /// tracing is enabled.
        /// </summary>
        private OperationResult DeleteVersionShell(string id, int documentVersion, string localFileName, int? previousOfficialVersion = null)
        {
            OperationResult result = OperationResult.Successful();
            try
            {
                result = this.DeleteDocumentVersion(id, documentVersion, localFileName, previousOfficialVersion, true, true);
            }
            catch (Exception ex)
            {
                this.exceptionLogger.Log(ex);
                result.Status = OperationStatus.Unknown;
            }

            if (!result.IsSuccessful)
            {
                if (this.environmentHelper.IsSplunkTracingEnabled)
                {
                    this.splunkEventsPublisher.LogDeletionFailure(
                        TargetProcessInfo.GetSnapshot(),
                        new ShellDeletionFailure
                        {
                            EnvelopeId = id,
                            VersionNumber = documentVersion,
                            OperationStatus = result.Status
                        });
                }
            }

            return result;
        }

        /// <summary>
        /// Stops disabled add-ins tracking and disposes the token source without cancelling it;
        /// Stop is the call that cancels running work.
        /// </summary>
        public void Dispose()
        {
            this.addinActivationAdapter.StopDisabledAddinsTracking();

            if (this.cancellationTokenSource != null)
            {
                this.cancellationTokenSource.Dispose();
                this.cancellationTokenSource = null;
            }

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Uploads the current user's record for this id and version with addToRecent and retries;
        /// a missing record makes the core Upload return without doing anything.
        /// </summary>
        public void Upload(
            string id,
            int version)
        {
            var documentEchoInfo =
               this.dataAdapter.ReadByIdAndVersion(this.currentUserId, id, version)
                   .FirstOrDefault();

            this.Upload(documentEchoInfo, true, false, true, false, null, null);
        }

        /// <summary>
        /// Public check-in never closes the document; closing check-ins come only from upload
        /// completion and reconciliation.
        /// </summary>
        public ExtensibilityResult Checkin(string filePath)
        {
            return this.Checkin(filePath, false);
        }

        /// <summary>
        /// Starts echoing once: the call is ignored while starting or started. The user is
        /// authenticated when a user id is stored and the host client has a refresh or access
        /// token; otherwise logout runs and the state ends Stopped. Then the per-user folder,
        /// stale-record cleanup, services and the online pass follow. On any exception the user is
        /// logged out or stopped and the exception rethrown.
        /// </summary>
        public void Start()
        {
            if (this.State == EchoingState.StartingInProgress || this.State == EchoingState.Started)
            {
                return;
            }

            this.SetState(EchoingState.StartingInProgress);

            try
            {
                var userIdOperation = this.userAdapter.GetCurrentUserId();
                this.isAuthenticated = userIdOperation.HasResult &&
                                       (!string.IsNullOrWhiteSpace(
                                            this.authenticationStorageAdapter.RetrieveRefreshToken(hostSettingsProvider.GetCurrentSettings().ClientId)) ||
                                        !string.IsNullOrWhiteSpace(
                                            this.authenticationStorageAdapter.GetAccessToken(hostSettingsProvider.GetCurrentSettings().ClientId)));

                if (!this.isAuthenticated)
                {
                    this.OnLogout();
                    return;
                }

                // Set before the services start, because they and SwitchToOnline read
                // currentUserId.
                this.currentUserId = userIdOperation.Result;

                this.cancellationTokenSource = new CancellationTokenSource();
                this.cancellationToken = this.cancellationTokenSource.Token;

                this.currentCacheFolder = FileSystemPathsProvider.GetUserCacheFolder(this.WorkFolder, this.currentUserId);

                // Stale records from other folders are removed before the cache and backup
                // managers start using the folder.
                this.ClearOutdatedEchoRecords(this.currentUserId, this.currentCacheFolder);

                this.backupManager.Start(this.currentCacheFolder, this.currentUserId);
                this.fileCacheManager.Start(this.currentCacheFolder, this.currentUserId);
                this.predictedDocumentCaching.Start();
                this.documentImportService.Start(this.currentUserId);

                // Forces SwitchToOnline past its "already online" check so the startup pass runs.
                this.isOffline = true;

                this.SwitchToOnline(this.cancellationToken);

                this.isAuthenticationEnabled = true;

                // Started is set only if nothing moved the state meanwhile, such as a Stop
                // triggered during startup.
                if (this.State == EchoingState.StartingInProgress)
                {
                    this.SetState(EchoingState.Started);
                }
            }
            catch (Exception e)
            {
                this.exceptionLogger.Log(e);
                if (string.IsNullOrWhiteSpace(this.currentUserId))
                {
                    this.OnLogout();
                }
                else
                {
                    this.Stop(this.IsAuthenticationEnabled);
                }

                throw;
            }
        }

        /// <summary>
        /// Stops echoing: uploads and import stop first, running work is cancelled, then the cache,
        /// backup and prediction services stop and cached items are cleared before the token source
        /// and user are dropped. The Stopped state is set in the finally block even if a step
        /// throws.
        /// </summary>
        public void Stop(bool enabledAddIn)
        {
            // Assigned before the state check, so a repeated Stop still updates the add-in flag.
            this.isAuthenticationEnabled = enabledAddIn;

            if (this.State == EchoingState.StopingInProgress || this.State == EchoingState.Stopped)
            {
                return;
            }

            this.SetState(EchoingState.StopingInProgress);
            try
            {
                this.uploadManager.Stop();
                this.documentImportService.Stop();
                this.cancellationTokenSource?.Cancel();
                this.fileCacheManager.Stop();
                this.backupManager.Stop();
                this.predictedDocumentCaching.Stop();
                this.cacheControl.ClearCachedItems();

                if (this.cancellationTokenSource != null)
                {
                    this.cancellationTokenSource.Dispose();
                    this.cancellationTokenSource = null;
                }

                this.currentCacheFolder = null;
                this.currentUserId = null;
            }
            finally
            {
                this.SetState(EchoingState.Stopped);
            }
        }

        /// <summary>
        /// Reports pending work only while Started; true when any pending document or attachment
        /// file still exists on disk.
        /// </summary>
        [Ignore]
        public bool HasUploadingStatesDocuments()
        {
            if (this.State == EchoingState.Started)
            {
                var uploading =
                    this.dataAdapter.ReadAllWithoutNestedProperties(
                            this.currentUserId,
                            this.uploadingStates)
                        .Any(echoInfo => File.Exists(echoInfo.LocalFileName));

                return uploading ||
                     this.echoingAttachmentsDataAdapter.ReadAllAttachments(this.currentUserId, this.uploadingStates)
                         .Any(attachmentInfo => File.Exists(attachmentInfo.LocalFileName));
            }

            return false;
        }

        /// <summary>
        /// Obtains a document for opening. Without a user it returns InvalidState. On a
        /// document-info failure it shows the failure and returns an empty result. It can return
        /// RequirementsNotMet when the version name must be prompted, lowers the mode when edit
        /// rights or the extension require it, shows a loading notification, obtains the file and
        /// reports the outcome.
        /// </summary>
        public OperationResult<ObtainDocumentResult> ObtainDocument(
            string id,
            int? version,
            ObtainDocumentMode mode,
            ObtainProcessInitializedPlace obtainProcessInitializedPlace,
            OpenAsNewVersionInfo openAsNewVersionInfo,
            bool? addToRecents = null,
            bool handleEntityNotFound = false,
            bool isObtainingFormIndependentProcess = false,
            bool checkDocumentOrVersionIsDeleted = false,
            bool isPrintRequest = false)
        {
            if (this.currentUserId == null)
            {
                return new OperationResult<ObtainDocumentResult> { Status = OperationStatus.InvalidState };
            }

            var docInfoOperation = this.GetDocumentInfoForObtain(id, version, checkDocumentOrVersionIsDeleted);

            if (docInfoOperation.HasResult)
            {
                var info = docInfoOperation.Result;
                if (this.ShouldPromptVersionNaming(mode, openAsNewVersionInfo, info.CabinetId))
                {
                    return new OperationResult<ObtainDocumentResult>
                    {
                        Result = new ObtainDocumentResult() { Document = docInfoOperation.Result },
                        Status = OperationStatus.RequirementsNotMet
                    };
                }

                // Example: Obtain without edit permission becomes OpenReadOnly, so no checkout is
                // requested.
                if (mode == ObtainDocumentMode.Obtain && !info.HasEditPermision)
                {
                    mode = ObtainDocumentMode.OpenReadOnly;
                }

                var statusModel = new NotifyStatusModel
                {
                    Id = info.Id,
                    Name = info.Name,
                    Extension = info.Extension,
                    IsVersionSpecific = true,
                    IsTopMostWindow = true,
                    Status = NotificationStatus.Loading,
                    Version = info.Version,
                    VersionLabel = info.VersionLabel,
                    Message = this.GetObtainDocumentMessage(mode),
                    ForceShowNotification =
                        mode == ObtainDocumentMode.OpenReadOnly || mode == ObtainDocumentMode.SendOriginalAsAttachment
                };

                // The loading text is chosen before the extension rule below, so a listed
                // extension can show a mode's text that is then changed.
                this.globalEvents.Push(new Messages.DocumentStatusMessage { Model = statusModel });

                // Example: a .txt file asked for with Obtain is opened with OpenForNonEditing.
                if (doNotCheckoutExtensions.Contains(info.Extension, StringComparer.OrdinalIgnoreCase))
                {
                    if (mode == ObtainDocumentMode.Obtain
                        || mode == ObtainDocumentMode.OpenReadOnly
                        || mode == ObtainDocumentMode.SendOriginalAsAttachment)
                    {
                        mode = ObtainDocumentMode.OpenForNonEditing;
                    }
                }

                var result = this.GetObtainDocumentResult(
                    info,
                    mode,
                    obtainProcessInitializedPlace,
                    openAsNewVersionInfo,
                    addToRecents,
                    isObtainingFormIndependentProcess,
                    isPrintRequest,
                    out bool shouldCheckinOnFail);

                this.HandleObtainDocumentOperationResult(
                    result,
                    info,
                    shouldCheckinOnFail,
                    handleEntityNotFound,
                    statusModel);

                return result;
            }

            this.HandleDocumentInfoFailure(docInfoOperation, handleEntityNotFound);
            return docInfoOperation.ToEmptyResult<ObtainDocumentResult>();
        }

        /// <summary>
        /// InvalidState is silent. A failure with shouldCheckinOnFail checks the document in and
        /// closes it, and revoked authorization then shows the "not opened" message. Any non-empty
        /// message from the result reuses the loading notification, switched to Warning.
        /// </summary>
        private void HandleObtainDocumentOperationResult(
            OperationResult<ObtainDocumentResult> operationResult,
            DocumentInfo info,
            bool shouldCheckinOnFail,
            bool handleEntityNotFound,
            NotifyStatusModel statusModel)
        {
            if (operationResult.Status == OperationStatus.InvalidState)
            {
                return;
            }

            if (!operationResult.IsSuccessful && shouldCheckinOnFail)
            {
                this.checkoutManager.Checkin(info.Id, info.Version, this.currentUserId, true);
            }

            if (operationResult.Status == OperationStatus.AuthorizationRevoked)
            {
                this.ShowItemHasNotBeenOpenedMessage(info.Name, info.Extension, info.Url, info.Version, info.VersionLabel);
                return;
            }

            var notificationMessage =
                this.GetNotificationMessageFromObtainOperationResult(
                    operationResult,
                    handleEntityNotFound,
                    info.Name);

            if (!string.IsNullOrEmpty(notificationMessage))
            {
                statusModel.Status = NotificationStatus.Warning;
                statusModel.Message = notificationMessage;

                this.globalEvents.Push(new Messages.DocumentStatusMessage { Model = statusModel });
            }
        }

        /// <summary>
        /// Requests document info with attributes that depend on analytic logging and on whether
        /// deleted documents or versions must be detected. A suppressed-status server exception
        /// shows a generic "not opened" notification and is rethrown.
        /// </summary>
        private OperationResult<DocumentInfo> GetDocumentInfoForObtain(
            string id,
            int? version,
            bool checkDocumentOrVersionIsDeleted)
        {
            try
            {
                var attributes = this.environmentHelper.EnableAnalyticLogging
                    ? OptionalAttributesHolder.EchoingObtainDocumentWithOnHoldState
                    : OptionalAttributesHolder.EchoingObtainDocument;

                return this.zentaNorAdapter.GetDocumentInfo(
                    id,
                    version,
                    optionalAttributes:
                    OptionalAttributesHolder.AddAttributesToCheckDeletedDocumentOrVersion(
                        attributes,
                        checkDocumentOrVersionIsDeleted),
                    checkDocumentOrVersionIsDeleted: checkDocumentOrVersionIsDeleted);
            }
            catch (NdException ndException)
            {
                if (ndException.IsNdExceptionWithSuppressedHttpStatus())
                {
                    this.ShowItemHasNotBeenOpenedMessage();
                }

                throw;
            }
        }

        /// <summary>
        /// Obtains the file through the cache manager. shouldCheckinOnFail starts true and is false
        /// only in OpenAsNewVersionOfExistingFile mode when the returned version equals the
        /// original one; for example original 3 and returned 3 gives false, returned 4 gives true.
        /// Modes without checkout set the access time one day ahead. Server exceptions go to
        /// HandleObtainDocumentException and are rethrown.
        /// </summary>
        private OperationResult<ObtainDocumentResult> GetObtainDocumentResult(
            DocumentInfo info,
            ObtainDocumentMode mode,
            ObtainProcessInitializedPlace obtainProcessInitializedPlace,
            OpenAsNewVersionInfo openAsNewVersionInfo,
            bool? addToRecents,
            bool isObtainingFormIndependentProcess,
            bool isPrintRequest,
            out bool shouldCheckinOnFail)
        {
            shouldCheckinOnFail = true;

            try
            {
                var previousOfficialVersion = info.Version;
                var result = this.fileCacheManager.ObtainDocument(
                    info,
                    mode,
                    obtainProcessInitializedPlace,
                    openAsNewVersionInfo,
                    ObtainDocumentWarning.None,
                    addToRecents,
                    isObtainingFormIndependentProcess,
                    isPrintRequest);

                info = result.Result.NullCheck(r => r.Document);
                if (info != null)
                {
                    shouldCheckinOnFail = mode != ObtainDocumentMode.OpenAsNewVersionOfExistingFile
                                          || previousOfficialVersion != info.Version;
                }

                if (mode.IsObtainModeWithoutCheckout())
                {
                    result.Result.NullCheck(
                        _ => this.dataAdapter.UpdateAccessed(
                            this.currentUserId,
                            _.LocalFileName,
                            DateTime.Now.AddDays(1)));
                }

                return result;
            }
            catch (NdException ndException)
            {
                this.HandleObtainDocumentException(ndException, mode, info, shouldCheckinOnFail);
                throw;
            }
        }

        /// <summary>
        /// Asks for a version name only in create-new-version modes without a confirmed name, and
        /// only when the cabinet, matched by Guid across all repositories of the membership, has
        /// GenerateVersionNameOnApplication or its settings use the Natural version scheme.
        /// </summary>
        private bool ShouldPromptVersionNaming(
            ObtainDocumentMode mode,
            OpenAsNewVersionInfo openAsNewVersionInfo,
            string cabinetId)
        {
            if (mode.IsCreateNewVersionObtainMode()
                && (openAsNewVersionInfo == null || !openAsNewVersionInfo.IsVersionNameConfirmed))
            {
                var membershipModel = this.zentaNorAdapter.GetMembership().ToResult();

                var cabinetInfo = membershipModel
                    ?.Repositories
                    ?.SelectMany(i => i.Cabinets)
                    ?.FirstOrDefault(i => i.Guid.Equals(cabinetId));

                var cabinetSettings = this.zentaNorAdapter.GetCabinetSettings(cabinetId).ToResult();

                if (cabinetInfo?.Options.HasFlag(CabinetOptions.GenerateVersionNameOnApplication) == true
                    || cabinetSettings?.VersionScheme == VersionScheme.Natural)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Logs the exception only when tracing is enabled, shows the "not opened" message for
        /// suppressed statuses in create-new-version modes, and checks in when the obtain would
        /// otherwise leave a checkout behind.
        /// </summary>
        private void HandleObtainDocumentException(
            NdException ndException,
            ObtainDocumentMode mode,
            DocumentInfo info,
            bool shouldCheckinOnFail)
        {
            if (this.environmentHelper.IsTracingEnabled)
            {
                this.exceptionLogger.Log(ndException);
            }

            if (ndException.IsNdExceptionWithSuppressedHttpStatus()
                && mode.IsCreateNewVersionObtainMode())
            {
                this.ShowItemHasNotBeenOpenedMessage(info.Name, info.Extension, info.Url, info.Version, info.VersionLabel);
            }

            if (shouldCheckinOnFail)
            {
                this.checkoutManager.Checkin(info.Id, info.Version, this.currentUserId, true);
            }
        }

        /// <summary>
        /// Revoked authorization shows the generic notification; UnknownEntity shows the not-found
        /// dialog only when the caller asked for it.
        /// </summary>
        private void HandleDocumentInfoFailure(
            OperationResult<DocumentInfo> docInfoOperation,
            bool handleEntityNotFound)
        {
            if (docInfoOperation.Status == OperationStatus.AuthorizationRevoked)
            {
                this.ShowItemHasNotBeenOpenedMessage();
            }

            if (handleEntityNotFound
                && docInfoOperation.Status == OperationStatus.UnknownEntity)
            {
                this.ShowEntityNotFoundError();
            }
        }

        /// <summary>
        /// Chooses the warning text for an obtain result. Success yields text only for an approved,
        /// signed or locked warning. Litigation hold names the document. Locked and AlreadyClaimed
        /// share one text. Conflict gives null, so no warning is pushed. UnknownEntity can also
        /// show the not-found dialog. Other statuses use the server status message.
        /// </summary>
        private string GetNotificationMessageFromObtainOperationResult(
            OperationResult<ObtainDocumentResult> operationResult,
            bool handleEntityNotFound,
            string documentName)
        {
            string message;

            switch (operationResult.Status)
            {
                case OperationStatus.Successful:
                    {
                        message = null;

                        if (operationResult.Result != null)
                        {
                            switch (operationResult.Result.Warning)
                            {
                                case ObtainDocumentWarning.Approved:
                                    message = string.Format(Resources.NotificationApproved, "???", DateTime.Now);
                                    break;
                                case ObtainDocumentWarning.Signed:
                                    message = string.Format(Resources.NotificationSigned, "???", DateTime.Now);
                                    break;
                                case ObtainDocumentWarning.DocumentLocked:
                                    message = Resources.NotificationDocumentLocked;
                                    break;
                            }
                        }

                        break;
                    }

                case OperationStatus.UnderLitigationHold:
                    message = string.Format(Resources.NotificationLitigationHold, documentName);
                    break;
                case OperationStatus.Locked:
                case OperationStatus.AlreadyClaimed:
                    message = Resources.NotificationLocked;
                    break;
                case OperationStatus.Conflict:
                    message = null;
                    break;
                case OperationStatus.UnknownEntity:
                    if (handleEntityNotFound)
                    {
                        this.ShowEntityNotFoundError();
                    }

                    message = operationResult.StatusMessage;
                    break;
                default:
                    message = operationResult.StatusMessage;
                    break;
            }

            return message;
        }

        /// <summary>
        /// Offline obtain delegates to the cache manager once a user is signed in.
        /// </summary>
        public OperationResult<OfflineObtainDocumentResult> ObtainDocumentOffline(string id, int? version, ObtainDocumentMode mode, bool isPrintRequest = false)
        {
            if (this.currentUserId == null)
            {
                return new OperationResult<OfflineObtainDocumentResult> { Status = OperationStatus.InvalidState };
            }

            return this.fileCacheManager.ObtainDocumentOffline(id, version, mode, ObtainDocumentWarning.None, isPrintRequest);
        }

        /// <summary>
        /// Opens an attachment read-only. The loading notification is pushed before the request.
        /// Revoked authorization, or a suppressed-status server exception, shows the "not opened"
        /// message without version details; server exceptions are rethrown after logging when
        /// tracing is enabled.
        /// </summary>
        public OperationResult<ObtainDocumentResult> ObtainDocumentAttachment(StorageItemAttacmentInfo info, bool isEchoingAttachment = false)
        {
            var statusModel = new NotifyStatusModel
            {
                Id = info.AttachmentId,
                Name = info.AttachmentItem.Name,
                Extension = info.AttachmentItem.Ext,
                IsVersionSpecific = true,
                IsTopMostWindow = true,
                Status = NotificationStatus.Loading,
                Version = null,
                Message = Resources.DownloadReadonly,
                ForceShowNotification = true
            };

            this.globalEvents.Push(new Messages.DocumentStatusMessage { Model = statusModel });

            try
            {
                var operation = this.fileCacheManager.ObtainDocumentAttachment(info, isEchoingAttachment);

                if (operation.Status == OperationStatus.AuthorizationRevoked)
                {
                    this.ShowItemHasNotBeenOpenedMessage(info.Name, info.Extension, info.StorageItem.Url, isVersionSpecific: false);
                }

                return operation;
            }
            catch (NdException ndException)
            {
                if (this.environmentHelper.IsTracingEnabled)
                {
                    this.exceptionLogger.Log(ndException);
                }

                if (ndException.IsNdExceptionWithSuppressedHttpStatus())
                {
                    this.ShowItemHasNotBeenOpenedMessage(info.Name, info.Extension, info.StorageItem.Url, isVersionSpecific: false);
                }

                throw;
            }
        }

        public OperationResult<OfflineObtainDocumentResult> ObtainDocumentAttachmentOffline(StorageItemAttacmentInfo info)
        {
            if (this.currentUserId == null)
            {
                return new OperationResult<OfflineObtainDocumentResult> { Status = OperationStatus.InvalidState };
            }

            return this.fileCacheManager.ObtainDocumentAttachmentOffline(info);
        }

        /// <summary>
        /// Deletes a document on the server after checking in and releasing every local version of
        /// it, each step chained on the result through ContinueWith. Local statuses, and echo
        /// records when forced, are removed on success and also on HTTP 403 or 404, for example
        /// when the server no longer has the document.
        /// </summary>
        public OperationResult DeleteDocument(string id, bool forceRemove = false, bool forceEchoRecordRemove = false)
        {
            OperationResult result = OperationResult.Successful();
            foreach (var item in this.dataAdapter.ReadById(this.currentUserId, id))
            {
                result = result.ContinueWith(() =>
                    {
                        return this.checkoutManager.Checkin(
                            item.Id,
                            item.Version,
                            this.currentUserId,
                            true);
                    })
                    .ContinueWith(_ =>
                    {
                        this.fileCacheManager.ReleaseDocument(item, forceRemove, forceEchoRecordRemove);
                    });
            }

            result = result.ContinueWith(() => this.zentaNorAdapter.DeleteDocument(id));

            if (result.IsSuccessful || result.HttpStatusCode == (int)HttpStatusCode.Forbidden || result.HttpStatusCode == (int)HttpStatusCode.NotFound)
            {
                this.documentStatusesAdapter.DeleteDocument(id, this.currentUserId);
                if (forceEchoRecordRemove)
                {
                    foreach (var echoRecord in this.dataAdapter.ReadById(this.currentUserId, id))
                    {
                        this.dataAdapter.Delete(echoRecord.UserId, echoRecord.LocalFileName);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes a whole document with forced local cleanup; exceptions become Unknown and
        /// failures are logged as deletion-failure events when tracing is enabled.
        /// </summary>
        public OperationResult DeleteDocumentShell(string id)
        {
            OperationResult result = OperationResult.Successful();
            try
            {
                result = this.DeleteDocument(id, true, true);
            }
            catch (Exception ex)
            {
                this.exceptionLogger.Log(ex);
                result.Status = OperationStatus.Unknown;
            }

            if (!result.IsSuccessful)
            {
                if (this.environmentHelper.IsSplunkTracingEnabled)
                {
                    this.splunkEventsPublisher.LogDeletionFailure(
                        TargetProcessInfo.GetSnapshot(),
                        new ShellDeletionFailure
                        {
                            EnvelopeId = id,
                            OperationStatus = result.Status
                        });
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes one version. The previous official version is restored first, and the result of
        /// that call is not checked. The local record is released whatever the deletion result,
        /// while the version's stored status is removed only through the ContinueWith on the
        /// deletion result.
        /// </summary>
        public OperationResult DeleteDocumentVersion(
            string id,
            int documentVersion,
            string localFileName,
            int? previousOfficialVersion = null,
            bool forceRemove = false,
            bool forceEchoRecordRemove = false)
        {
            if (previousOfficialVersion != null)
            {
                this.zentaNorAdapter.SetOfficialVersion(id, previousOfficialVersion.Value);
            }

            OperationResult result =
                this.checkoutManager.DeleteDocumentVersion(
                    id,
                    documentVersion,
                    this.currentUserId);

            var echoInfo = this.dataAdapter.Read(this.currentUserId, localFileName);
            if (echoInfo != null)
            {
                this.fileCacheManager.ReleaseDocument(echoInfo, forceRemove, forceEchoRecordRemove);
            }

            return result.ContinueWith(
                r =>
                {
                    this.documentStatusesAdapter.DeleteDocumentVersion(id, documentVersion, this.currentUserId);
                    return r;
                });
        }

        /// <summary>
        /// Counts subscribers; each call must be paired with UnsubscribeDocumentInfoUpdate.
        /// </summary>
        public void SubscribeDocumentInfoUpdate()
        {
            this.documentUpdateCallbackCount++;
        }

        /// <summary>
        /// When the count reaches zero (or would go below), it is clamped to zero, authentication
        /// is enabled again and the current state is re-announced.
        /// </summary>
        public void UnsubscribeDocumentInfoUpdate()
        {
            this.documentUpdateCallbackCount--;
            if (this.documentUpdateCallbackCount <= 0)
            {
                this.documentUpdateCallbackCount = 0;
                this.isAuthenticationEnabled = true;
                this.globalEvents.Push(new Messages.EchoingStateMessage { State = this.state });
            }
        }

        /// <summary>
        /// Upload with a caller-supplied client context; previousOfficialVersion is not passed, so
        /// no official version is restored on failure.
        /// </summary>
        public void Upload(string localPath, bool addToRecent, ClientContext context, bool persistLastModified = false, bool retryUploads = true, bool logOverwriteAction = false, string originalDocumentName = null, bool deleteIfFailed = false, bool setOfficial = false)
        {
            var documentToUpload = this.dataAdapter.ReadByLocalFileName(localPath);
            this.Upload(
                documentToUpload,
                addToRecent,
                persistLastModified,
                retryUploads,
                logOverwriteAction,
                originalDocumentName,
                context,
                deleteIfFailed,
                setOfficial: setOfficial);
        }

        /// <summary>
        /// Upload whose client context and official flag come from the document's task queue
        /// record; the official flag is true if either the caller or the record asks for it.
        /// </summary>
        public void Upload(string localPath, bool addToRecent, bool persistLastModified = false, bool retryUploads = true, bool logOverwriteAction = false, string originalDocumentName = null, bool deleteIfFailed = false, int? previousOfficialVersion = null, bool setOfficial = false)
        {
            var documentToUpload = this.dataAdapter.ReadByLocalFileName(localPath);
            var taskQueueInfo = this.extensibilityDataAdapter.GetTaskQueue(documentToUpload.Id, documentToUpload.UserId);
            this.Upload(
                documentToUpload,
                addToRecent,
                persistLastModified,
                retryUploads,
                logOverwriteAction,
                originalDocumentName,
                taskQueueInfo.NullCheck(
                    x => new ClientContext
                             {
                                 ClientId = x.ClientId,
                                 ClientSecret = x.ClientSecret
                             }),
                deleteIfFailed,
                previousOfficialVersion,
                setOfficial: setOfficial || (taskQueueInfo?.SetIsOfficialOnUpload ?? false));
        }

        /// <summary>
        /// Handles a closed file on a background task. A file without a document record is released
        /// as an attachment. A forced DLP delete marks the record, deletes the file, cancels any
        /// queued upload and notifies. The document is then optionally uploaded, unlocked, marked
        /// closed and checked in, and a DocumentClosedMessage is pushed when raiseEvent is set.
        /// </summary>
        public void ProcessDocumentClosure(string fileName, bool doUpload, bool raiseEvent = true, bool resetIndependentProcessLocker = false, bool forceDeleteFileAfterClosing = false, bool deleteIfUploadFailed = false, int? previousOfficialVersion = null, bool setOfficialOnUpload = false, bool tryToWaitForFileUnlockingOnUpload = false)
        {
            this.taskFactoryHelper.StartNew(() =>
            {
                var echoInfo = this.dataAdapter.ReadByLocalFileName(fileName);
                if (echoInfo == null)
                {
                    var docAttachment = this.echoingAttachmentsDataAdapter.ReadDocumentAttachment(fileName);
                    this.fileCacheManager.ReleaseDocumentAttachment(docAttachment);
                    return;
                }

                if (forceDeleteFileAfterClosing)
                {
                    this.dataAdapter.MarkDocumentAsDeletedByDlpPolicy(fileName);

                    if (this.fileInfoHelper.Exists(fileName))
                    {
                        this.fileInfoHelper.ResetReadOnlyAttribute(fileName);
                        // The read-only flag is cleared first so the delete can succeed; the
                        // delete retries while the file is locked.
                        ExceptionHelper.DeleteFileSafeWithRetrysIfFileLocked(fileName);

                        // File was deleted during the closing event.
                        // We should cancel uploading if it has been already enqueued
                        this.uploadManager.CancelDocumentUploading(fileName);

                        this.globalEvents.Push(
                            new NotificationArea.VersionDeletedByDlpNotificationMessage
                            {
                                EnvelopeId = echoInfo.Id,
                                VersionNumber = echoInfo.Version,
                                VersionLabel = echoInfo.VersionLabel
                            });
                    }
                }

                if (doUpload)
                {
                    this.Upload(
                    echoInfo,
                    true,
                    false,
                    true,
                    false,
                    null,
                    null,
                    deleteIfUploadFailed,
                    previousOfficialVersion: previousOfficialVersion,
                    setOfficial: setOfficialOnUpload,
                    tryToWaitForFileUnlockingOnUpload: tryToWaitForFileUnlockingOnUpload);
                }

                if (resetIndependentProcessLocker)
                {
                    this.dataAdapter.UpdateIndependentProcessLocker(currentUserId, fileName, false);
                }

                this.checkoutManager.SetClosedState(echoInfo.Id, echoInfo.Version, echoInfo.UserId, true);
                // The check-in is skipped by Checkin if the upload just queued the file, because
                // queued files are not checked in.
                this.Checkin(fileName);
                if (raiseEvent)
                {
                    this.globalEvents.Push(
                        new Messages.DocumentClosedMessage
                        {
                            DocumentId = echoInfo.Id,
                            Version = echoInfo.Version,
                            UserId = echoInfo.UserId
                        });
                }
            });
        }

        /// <summary>
        /// A save to a different, untracked file name means the original was closed without
        /// changes, so closure runs without uploading.
        /// </summary>
        public void TryRunProcessDocumentClosureForCopiedDocument(string originalFileName, string copyFileName)
        {
            if (!string.Equals(originalFileName, copyFileName, StringComparison.OrdinalIgnoreCase)
                         && this.dataAdapter.Read(this.currentUserId, copyFileName) == null)
            {
                this.ProcessDocumentClosure(originalFileName, false);
            }
        }

        /// <summary>
        /// False while no user is signed in; otherwise true if any record exists for the envelope
        /// and version.
        /// </summary>
        public bool EchoExists(string envelopeId, int versionNumber)
        {
            return this.currentUserId != null && this.dataAdapter.ReadByIdAndVersion(this.currentUserId, envelopeId, versionNumber).Any();
        }

        /// <summary>
        /// Creates a uniquely named attachment from the source file; an exception is logged and
        /// gives an empty string. With closeDocument the source still goes through closure (no
        /// upload, event raised, locker reset) even if creation failed.
        /// </summary>
        public string CreateUniqueAttachment(string documentName, string sourceFileName, bool convertToPdf, bool closeDocument, string versionLabel = null, string attachmentFolder = null)
        {
            string result = string.Empty;
            try
            {
                    result = this.fileCacheManager.CreateUniqueAttachmentByNameAndSource(documentName, sourceFileName, convertToPdf, versionLabel, attachmentFolder, true, false, this.fileNameFormatingSettings.EnableUSPTOFileNameFormat);
            }
            catch (Exception ex)
            {
                this.exceptionLogger.Log(ex);
            }
            finally
            {
                if (closeDocument)
                {
                    this.ProcessDocumentClosure(sourceFileName, false, true, true);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns Successful with a null result when the source file is missing or an exception is
        /// logged.
        /// </summary>
        public OperationResult<StorageItemInfo> CreateUnofficialVersionForAttachment(DocumentInfo documentInfo, string sourceFileName)
        {
            var operation = OperationResult.Successful<StorageItemInfo>(null);
            try
            {
                if (File.Exists(sourceFileName))
                {
                    operation = this.fileCacheManager.CreateUnofficialVersionBySource(documentInfo, sourceFileName, string.Format(Resources.ExportDocumentVersionDescriptionFormat, DateTime.Now));
                }
            }
            catch (Exception ex)
            {
                this.exceptionLogger.Log(ex);
            }

            return operation;
        }

        /// <summary>
        /// Returns the renamed attachment name, or an empty string after logging an exception.
        /// </summary>
        public string RenameAttachment(string attachmentFileName, string documentName, string versionLabel, string attachmentFolder = null)
        {
            string result = string.Empty;
            try
            {
                result = this.fileCacheManager.RenameAttachment(attachmentFileName, documentName, versionLabel, attachmentFolder, this.fileNameFormatingSettings.EnableUSPTOFileNameFormat);
            }
            catch (Exception ex)
            {
                this.exceptionLogger.Log(ex);
            }

            return result;
        }

        /// <summary>
        /// Re-queues pending documents that belong to another extensibility client, under that
        /// client's credentials. It does nothing for the host's own client id or for a client
        /// without stored tokens. Only documents whose task queue record names this client are
        /// queued, with deleteIfFailed false.
        /// </summary>
        public void StartExtensibilityClientUploads(string clientId)
        {
            lock (this.offlineOnlineSwitchlocker)
            {
                if (string.Equals(this.hostSettingsProvider.GetCurrentSettings().ClientId, clientId))
                {
                    return;
                }

                if (!this.CheckIfClientIdHasRelatedAuthenticationData(clientId))
                {
                    return;
                }

                this.ProcessSafe(() =>
                {
                    var currentUserId = this.currentUserId;
                    var documentsToUpload = this.dataAdapter.ReadAllWithoutNestedProperties(currentUserId, this.uploadingStates)
                        .Where(info => File.Exists(info.LocalFileName))
                        .TakeWhile(info => !this.cancellationToken.IsCancellationRequested)
                        .ToList();

                    foreach (var documentToUpload in documentsToUpload)
                    {
                        var taskQueueInfo = this.extensibilityDataAdapter.GetTaskQueue(
                            documentToUpload.Id,
                            documentToUpload.UserId);

                        if (taskQueueInfo != null && string.Equals(taskQueueInfo.ClientId, clientId))
                        {
                            this.Upload(
                                documentToUpload.LocalFileName,
                                documentToUpload.State != EchoingFileState.ObtainedForNonEditing,
                                new ClientContext
                                    {
                                        ClientId = taskQueueInfo.ClientId,
                                        ClientSecret = taskQueueInfo.ClientSecret
                                    },
                                false,
                                true,
                                false,
                                null,
                                false,
                                taskQueueInfo.SetIsOfficialOnUpload);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Renames a document after reading its permissions. Without edit or admin rights it
        /// notifies and returns false. A successful rename updates the stored statuses with the
        /// renamed info. Failure statuses map to specific messages through ExecuteRenameOperation.
        /// </summary>
        public OperationResult<bool> RenameDocument(string id, string originalDocumentName, string newDocumentName)
        {
            return ExecuteRenameOperation(
                () =>
                {
                    var optionalAttributes = OptionalAttributesHolder.EchoingRenameDocument;

                    return this.zentaNorAdapter.GetDocumentInfo(
                        id,
                        null,
                        false,
                        null,
                        false,
                        true,
                        optionalAttributes,
                        true,
                        false)
                        .ContinueWith<DocumentInfo, bool>(
                        info =>
                        {
                            // Either edit or admin permission is enough to rename.
                            if (!info.HasEditPermision && !info.HasAdminPermision)
                            {
                                this.ShowRenameNdItemNotification(
                                    originalDocumentName,
                                    Resources.RenamingFailedNoPermissionsMessage);

                                return OperationResult.Successful(false);
                            }

                            return this.zentaNorAdapter.RenameDocument(
                                       id,
                                       newDocumentName)
                                .ContinueWith<StorageItemInfo, bool>(
                                    renamedDocumentInfo =>
                                        {
                                            this.documentStatusesAdapter.RenameDocument(renamedDocumentInfo);
                                            return OperationResult.Successful(true);
                                        });
                        });
                },
                originalDocumentName,
                Resources.RenamingFailedMessage,
                new Dictionary<OperationStatus, string>
                {
                    {
                        OperationStatus.UnderLitigationHold,
                        Resources.RenamingFailedDocumentOnHoldMessage
                    },
                    {
                        OperationStatus.AlreadyClaimed,
                        Resources.RenamingFailedLockedDocumentMessage
                    },
                    {
                        OperationStatus.Deleted,
                        Resources.RenamingFailedArchivedCabinetMessage
                    },
                    {
                        OperationStatus.UnknownEntity,
                        Resources.RenamingFailedDocumentNotFoundMessage
                    },
                    {
                        OperationStatus.Unknown,
                        Resources.RenamingFailedShortMessage
                    },
                    {
                        OperationStatus.TooBigForV1,
                        Resources.RenamingFailedShortMessage
                    }
                });
        }

        /// <summary>
        /// Renames a container after checking the user's edit permission, then announces the new
        /// name so open views can update.
        /// </summary>
        public OperationResult<bool> RenameContainer(StorageItemInfo itemInfo, string originalName, string newName)
        {
            return this.ExecuteRenameOperation(
                () =>
                this.zentaNorAdapter.GetUserPermission(this.currentUserId, itemInfo.Id)
                    .ContinueWith<ContainerPermission, bool>(
                    info =>
                    {
                        if (!info.Edit)
                        {
                            this.ShowRenameNdItemNotification(
                                originalName,
                                Resources.RenamingContainerFailedNoPermissionsMessage);

                            return OperationResult.Successful(false);
                        }

                        return this.zentaNorAdapter.SetContainerInfo(itemInfo, null, newName)
                            .ContinueWith(
                                () =>
                                    {
                                        this.globalEvents.Push(
                                            new NotificationArea.ContainerNameChangedMessage
                                            {
                                                EnvelopeId = itemInfo.Id,
                                                Identifier = itemInfo.Identifier,
                                                Name = newName
                                            });

                                        return OperationResult.Successful(true);
                                    });
                    }),
                originalName,
                Resources.RenamingContainerFailedMessage,
                new Dictionary<OperationStatus, string>
                {
                    {
                        OperationStatus.UnknownEntity,
                        Resources.RenamingFailedContainerNotFoundMessage
                    },
                    {
                        OperationStatus.Unknown,
                        Resources.RenamingContainerFailedShortMessage
                    }
                });
        }

        /// <summary>
        /// Queues an attachment upload for the current user. Other owners' attachments are
        /// unprotected and dropped. Any exception unprotects the name and is rethrown. Unlike
        /// document uploads, the queue's return value is not checked.
        /// </summary>
        public void UploadDocumentAttachment(DocumentAttachmentEchoInfo documentAttachmentEchoInfo)
        {
            if (documentAttachmentEchoInfo == null)
            {
                return;
            }

            var localFileName = documentAttachmentEchoInfo.LocalFileName;

            try
            {
                var ownerUserId = documentAttachmentEchoInfo.UserId;

                var uploadObject = new DocumentAttachmentUploadObject(
                     ownerUserId,
                     documentAttachmentEchoInfo.DocumentId,
                     documentAttachmentEchoInfo.Name,
                     documentAttachmentEchoInfo.Extension,
                     documentAttachmentEchoInfo.Description,
                     localFileName,
                     documentAttachmentEchoInfo.AttachmentType);

                this.uploadManager.ProtectFileName(localFileName);

                if (ownerUserId == this.currentUserId)
                {
                    this.uploadManager.Enqueue(uploadObject);
                    this.NotifyUserAboutPendingChangesIfOffline(uploadObject);
                }
                else
                {
                    this.uploadManager.UnprotectFileName(localFileName);
                }
            }
            catch
            {
                this.uploadManager.UnprotectFileName(localFileName);
                throw;
            }
        }

        /// <summary>
        /// Saves profile and name, then updates stored statuses with the returned document info.
        /// </summary>
        public OperationResult UpdateDocumentInfo(string id, List<ProfileAttribute> profile, string newDocumentName, bool? allowClosed = null)
        {
            return this.zentaNorAdapter.SetDocumentInfo(id, profile, newDocumentName, allowClosed)
                .ContinueWith(
                    newDocumentInfo =>
                    {
                        this.documentStatusesAdapter.RenameDocument(newDocumentInfo);
                        return OperationResult.Successful();
                    });
        }

        /// <summary>
        /// Saves container info; the name-changed message is pushed only when a non-blank name was
        /// given.
        /// </summary>
        public OperationResult<NdDocumentInformation> UpdateContainerInfo(StorageItemInfo itemInfo, List<ProfileAttribute> profile, string name)
        {
            return this.zentaNorAdapter.SetContainerInfo(itemInfo, profile, name).ContinueWith(
                newcontainerInfo =>
                    {
                        if (!string.IsNullOrWhiteSpace(name))
                        {
                            this.globalEvents.Push(
                                new NotificationArea.ContainerNameChangedMessage
                                    {
                                        EnvelopeId = itemInfo.Id,
                                        Identifier = itemInfo.Identifier,
                                        Name = name
                                    });
                        }

                        return newcontainerInfo;
                    });
        }

        /// <summary>
        /// Creates a new document (or message, when email metadata is given) in the container. It
        /// registers the creator's checkout, creates an echo file in ObtainedForNonEditing, copies
        /// the source in, and uploads, unlocks, closes and checks it in on a background task. It
        /// returns the document info without waiting for that upload.
        /// </summary>
        public OperationResult<DocumentInfo> UploadFile(
            string filePath,
            string documentName,
            StorageItemInfo filingContainer,
            List<ProfileAttribute> attributes,
            EmailMetadata emailMetadata = null,
            DateTime? emailSentDate = null,
            bool waitForFileCopyingToEchoFolder = false,
            bool deleteFileAfterCopyingToEchoFolder = false)
        {
            var isCabinetDestination = filingContainer.ItemType == StorageItemType.Cabinet ||
                                       filingContainer.ItemType == StorageItemType.ArchivedCabinet;

            // Cabinet destinations keep attributes with a non-empty value; other containers keep
            // only attributes marked IsSpecified.
            var profiles = isCabinetDestination
                               ? attributes?.Where(attr => !string.IsNullOrEmpty(attr.Value)).ToList()
                               : attributes?.Where(pa => pa.IsSpecified).ToList();

            return this.CreateDocumentOrEmailForUploading(
                    documentName + Path.GetExtension(filePath),
                    filingContainer,
                    isCabinetDestination,
                    profiles,
                    emailMetadata,
                    emailSentDate)
                .ContinueWith(
                    (DocumentInfo info) =>
                    {
                        this.checkoutManager.RegisterNewDocument(
                            info.Id,
                            info.Version,
                            info.VersionLabel,
                            this.userAdapter.GetCurrentUserId().ToResultOrException());
                        return info;
                    })
                .ContinueWith(
                    (DocumentInfo info) =>
                    {
                        var echoInfo = this.fileCacheManager.CreateUniqueEchoingFile(info, EchoingFileState.ObtainedForNonEditing, true);

                        // When waiting is requested the copy finishes before this method returns;
                        // otherwise it runs first on the background task, before the upload.
                        if (waitForFileCopyingToEchoFolder)
                        {
                            this.CopyFileToEchoFolder(filePath, echoInfo.LocalFileName, deleteFileAfterCopyingToEchoFolder);
                        }

                        this.taskFactoryHelper.StartNew(() =>
                        {
                            if (!waitForFileCopyingToEchoFolder)
                            {
                                this.CopyFileToEchoFolder(filePath, echoInfo.LocalFileName, deleteFileAfterCopyingToEchoFolder);
                            }

                            // Emails keep their last-modified time, and deleteIfFailed is set so a
                            // failed first upload removes the empty server shell.
                            this.Upload(
                                echoInfo,
                                true,
                                emailMetadata != null,
                                true,
                                false,
                                null,
                                null,
                                true);

                            this.dataAdapter.UpdateIndependentProcessLocker(currentUserId, echoInfo.LocalFileName, false);

                            this.checkoutManager.SetClosedState(echoInfo.Id, echoInfo.Version, echoInfo.UserId, true);
                            this.Checkin(echoInfo.LocalFileName);
                        });

                        return info;
                    });
        }

        /// <summary>
        /// Plain files become documents; files with email metadata become messages that also carry
        /// the sent date and the current user id.
        /// </summary>
        private OperationResult<DocumentInfo> CreateDocumentOrEmailForUploading(string documentName, StorageItemInfo filingContainer, bool isCabinetDestination, List<ProfileAttribute> attributes, EmailMetadata emailMetadata, DateTime? emailSentDate)
        {
            if (emailMetadata == null)
            {
                return this.zentaNorAdapter.CreateDocument(
                    documentName,
                    isCabinetDestination,
                    filingContainer.Id,
                    attributes,
                    null,
                    null,
                    true);
            }
            else
            {
               return this.zentaNorAdapter.CreateMessage(
                    documentName,
                    isCabinetDestination,
                    filingContainer.Id,
                    attributes,
                    null,
                    null,
                    emailMetadata,
                    emailSentDate,
                    new byte[1],
                    true,
                    null,
                    null,
                    this.userAdapter.GetCurrentUserId()?.Result);
            }
        }

        /// <summary>
        /// Copies with overwrite, retrying on IO errors, and deletes the source afterwards when
        /// asked, with the same retry.
        /// </summary>
        private void CopyFileToEchoFolder(string sourceFileName, string destinationFileName, bool deleteFileAfterCopyingToEchoFolder)
        {
            this.fileInfoHelper.IORetry(() =>
            {
                this.fileInfoHelper.Copy(sourceFileName, destinationFileName, true);
            });

            if (deleteFileAfterCopyingToEchoFolder)
            {
                this.fileInfoHelper.IORetry(() =>
                {
                    this.fileInfoHelper.Delete(sourceFileName);
                });
            }
        }

        #region Events handlers

        /// <summary>
        /// Event adapters: each forwards to the method that does the work, dropping the sender or
        /// the unused payload.
        /// </summary>
        private void OnLogoutMessage(Messages.LogoutMessage message)
        {
            this.OnLogout(message);
        }

        private void OnUnauthenticated(Messages.UnauthenticatedMessage _)
        {
            this.StopOnUnauthenticated();
        }

        private void OnOffline(ConnectionToZentaNorState _)
        {
            this.SwitchToOffline();
        }

        private void OnOnline(ConnectionToZentaNorState _)
        {
            this.SwitchToOnline(this.cancellationToken);
        }

        private void OnDocumentUploaded(object sender, DocumentSaveArgs<DocumentUploadObject, StorageItemInfo> args)
        {
            this.OnDocumentUploaded(args);
        }

        private void OnDocumentAttachmentUploaded(object sender, DocumentSaveArgs<DocumentAttachmentUploadObject, DocumentAttachment> args)
        {
            this.OnDocumentAttachmentUploaded(args);
        }
        #endregion
    }
}
