/*
 * Keeps one document version's row in the activity center in step with notification messages about
 * upload, download, file info and ticks, and turns that state into a status label, a progress bar
 * and an upload-failure indicator. Initialize must run first: it builds the check-in and
 * error-details commands and wires the reactive bindings that copy name, identifier and automation
 * text from the Document and OpenState view models. ProcessMessage then applies each incoming
 * message one at a time, routes it to the matching setters, and finishes with UpdateVisualState.
 * The setters share saveStatus, isDownloading, lastUploadTime and uploadNotificationTicks with
 * UpdateVisualState and GetStatusLabel, and the error-details dialog can push state back through
 * ProcessIgnoreUploadError.
 */
using System;
using System.Linq;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.IoC.Interfaces;

using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter
{
    public class DocumentVersionNotificationViewModel : DocumentVersionListItemViewModel
    {
        /// <summary>
        /// Pack URI of the failure icon, read once by the lazily created uploadFailImage.
        /// </summary>
        private const string UPLOAD_FAIL_IMAGE = "pack://application:,,,/ZentaNor;component/Images/error_sign.jpg";

        private readonly IDialogFactory dialogFactory;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IEventStream eventStream;
        private readonly IDateTimeHelper dateTimeHelper;
        private readonly IDocumentStatusesAdapter documentStatusesAdapter;
        private readonly IEchoingProcess echoingProcess;
        private readonly IInjectionContainer container;
        private readonly IDocumentUploaderCleanupService documentUploaderCleanupService;
        /// <summary>
        /// Save statuses that count as an upload still in progress; they set
        /// IsVersionBeingUploaded, pick the uploading label and show the progress bar, while Done,
        /// NewFile and Error are left out so those end the in-progress state.
        /// </summary>
        private readonly SaveStatus[] progressSaveStatuses =
        {
            SaveStatus.Uploading, SaveStatus.SaveInProcess, SaveStatus.WaitingForConnections, SaveStatus.NeedToBeUploaded, SaveStatus.PostProcessing
        };

        private string statusLabel;
        private bool isDownloading;
        private bool isUploadFailedShown;
        /// <summary>
        /// Last save status applied by SetUploadState or WaitingForConnectionState; until one of
        /// them runs it holds the enum's default value.
        /// </summary>
        private SaveStatus saveStatus;
        private UploadFailureReason uploadFailureReason;
        private DocumentNotificationViewModel document;
        private OpenStateNotificationViewModel openState;
        private ObservableAsPropertyHelper<bool> isCheckInMenuVisiblePropertyHelper;
        /// <summary>
        /// Upload time of the last Done message that carried one; SetUploadState compares later
        /// Done messages against it, and GetStatusLabel uses it for the checked-in text when no
        /// other status applies.
        /// </summary>
        private DateTime? lastUploadTime;

        private bool isVersionBeingUploaded;

        /// <summary>
        /// Count of one, so concurrent ProcessMessage calls run strictly one after another and the
        /// shared state fields are never updated by two messages at once.
        /// </summary>
        private SemaphoreSlim messagesProcessingSemaphore;
        /// <summary>
        /// Highest MessageGeneratedLocalTicks seen on upload messages; SetUploadState drops any
        /// upload message generated earlier than this, so an older progress report cannot overwrite
        /// a newer state.
        /// </summary>
        private long uploadNotificationTicks;

        private const string SPACE = " ";

        /// <summary>
        /// For example, name "Report", extension "docx", version label "3" and status "Uploading"
        /// format to "Report.docx v.3 Uploading".
        /// </summary>
        private const string AUTOMATION_DOCUMENT_NAME_FORMAT = "{0}.{1} v.{2} {3}";

        public DocumentVersionNotificationViewModel(IEchoingServiceAdapter echoingServiceAdapter,
            IExceptionLogger exceptionLogger,
            IDialogFactory dialogFactory,
            ViewModelFactory viewModelFactory,
            IEventStream eventStream,
            INdFileExplorerAdapter ndFileExplorerAdapter,
            INotificationsSettingsAdapter notificationsSettingsAdapter,
            IInjectionContainer container,
            IKeyboardHelper keyboardHelper,
            IEnvironmentHelper environmentHelper,
            ISplunkEventsPublisher splunkEventsPublisher,
            IDlpRuleChecker dlpRuleChecker,
            IModifyAccessHelper modifyAccessHelper,
            IDocumentActualityOfContentConfirmationHelper documentActualityOfContentConfirmationHelper,
            IDateTimeHelper dateTimeHelper,
            IDocumentStatusesAdapter documentStatusesAdapter,
            IEchoingProcess echoingProcess,
            IDocumentUploaderCleanupService documentUploaderCleanupService)
            : base(echoingServiceAdapter, exceptionLogger, dialogFactory, viewModelFactory, eventStream, ndFileExplorerAdapter, notificationsSettingsAdapter, container, keyboardHelper, environmentHelper, splunkEventsPublisher, dlpRuleChecker, modifyAccessHelper, documentActualityOfContentConfirmationHelper)
        {
            this.dialogFactory = dialogFactory;
            this.exceptionLogger = exceptionLogger;
            this.eventStream = eventStream;
            this.dateTimeHelper = dateTimeHelper;
            this.documentStatusesAdapter = documentStatusesAdapter;
            this.echoingProcess = echoingProcess;
            this.container = container;
            this.documentUploaderCleanupService = documentUploaderCleanupService;
            messagesProcessingSemaphore = new SemaphoreSlim(1, 1);
        }

        /// <summary>
        /// Must be called before the commands, IsCheckInMenuVisible or the automation name are
        /// used, because all of them are created only here.
        /// </summary>
        public void Initialize(string envelopeId, int versionNumber, string versionLabel)
        {
            VersionLabel = versionLabel;

            // Enable/disable check in buttons based on document renaming process.
            var isCheckInEnabled = this.WhenAnyValue(vm => vm.DocumentNameViewModel.IsRenamingInProgress, value => !value);
            // Passes the same renaming-based enablement stream to the base initialization that
            // also gates both commands below.
            InitializeDocumentData(envelopeId, versionNumber, isCheckInEnabled);

            // Running CheckIn only publishes a check-in message carrying this row's envelope id,
            // version number and label; errors in that handler go to exceptionLogger.
            CheckIn = ReactiveCommand.Create(isCheckInEnabled)
                .OnExecuteCompletedSafe(_ =>
                    {
                        eventStream.Push(new DocumentCheckInNotificationMessage(EnvelopeId, VersionNumber, VersionLabel));
                    },
                    exceptionLogger);

            ShowErrorDetailsCommand = ReactiveCommand.Create(isCheckInEnabled).OnExecuteCompletedSafe(_ => ShowErrorDetails(), exceptionLogger);

            // The check-in menu is visible only while the document is open and not read-only; the
            // helper stores the latest value for IsCheckInMenuVisible.
            this.WhenAnyValue(
                    vm => vm.OpenState.IsOpened,
                    vm => vm.OpenState.IsReadOnly,
                    (isOpened, isReadOnly) => isOpened && !isReadOnly)
                .ToProperty(this, vm => vm.IsCheckInMenuVisible, out isCheckInMenuVisiblePropertyHelper);

            // Two separate subscriptions to the same name: this one keeps the rename editor's
            // original name current, the next one mirrors it into Name.
            this.WhenAnyValue(vm => vm.Document.Name)
                .SubscribeUISafe(value => DocumentNameViewModel.UpdateOriginalName(value), exceptionLogger)
                .DisposeWith(this);

            this.WhenAnyValue(vm => vm.Document.Name)
                .SubscribeUISafe(name => Name = name, exceptionLogger)
                .DisposeWith(this);

            this.WhenAnyValue(vm => vm.Document.Identifier)
                .SubscribeUISafe(identifier => Identifier = identifier, exceptionLogger)
                .DisposeWith(this);

            // Rebuilt whenever name, extension or status label changes; VersionLabel is read at
            // that moment and is not itself observed, and StatusLabel changes reach this stream
            // through the notification raised in UpdateVisualState.
            this.WhenAnyValue(vm => vm.Name, vm => vm.Extension, vm => vm.StatusLabel, (name, extension, status) =>
                {
                    return string.Format(AUTOMATION_DOCUMENT_NAME_FORMAT, name, extension, VersionLabel, status);
                })
                .SubscribeUISafe(value => AutomationDocumentName = value, exceptionLogger)
                .DisposeWith(this);
        }

        #region error details

        /// <summary>
        /// Picks the detail text from the reason stored by the last Error message, shows a modal
        /// error dialog, and acts on the user's choice.
        /// </summary>
        private void ShowErrorDetails()
        {
            string text;
            switch (uploadFailureReason)
            {
                case UploadFailureReason.FileToBid:
                    text = Resources.FileTooBigUploadErrorDetailsMessage;
                    break;
                case UploadFailureReason.ZeroBytesFile:
                    text = Resources.ZeroBytesFileUploadErrorDetailsMessage;
                    break;
                default:
                    // Every other reason lands here; the text depends on whether an Error message
                    // supplied a backup file name.
                    if (string.IsNullOrEmpty(BackupFileName))
                    {
                        // upload failed, no backup available
                        text = Resources.UploadFailedErrorDetailsWithoutBackupMessage;
                    }
                    else
                    {
                        // Get original name from BackupFileName
                        var fileNameContainer = FileNameNormalization.GetFileNameWithoutIdAndVersion(BackupFileName);
                        text = string.Format(Resources.UploadFailedErrorDetailsMessage, fileNameContainer);
                    }

                    break;
            }

            // Topmost, version-specific model that carries the backup file name, so the dialog can
            // refer to the saved copy.
            var status = new NotifyStatusModel
            {
                Message = text,
                IsVersionSpecific = true,
                IsTopMostWindow = true,
                Version = VersionNumber,
                VersionLabel = VersionLabel,
                Id = EnvelopeId,
                Extension = Extension,
                Name = Document.Name,
                BackupFileName = BackupFileName,
            };

            // Retry is offered only when the reason is not FileToBid and an echo still exists for
            // this envelope and version, since Retry uploads that echo.
            var vm = new DocumentErrorMessageViewModel(
                container.Resolve<IProcessesHelper>(),
                container.Resolve<IExceptionLogger>(),
                container.Resolve<ILocalFoldersAccessSettings>(),
                status)
            {
                IsUploadErrorIncludesAdditionalActions = true,
                IsRetryVisible = uploadFailureReason != UploadFailureReason.FileToBid && echoingProcess.EchoExists(EnvelopeId, VersionNumber)
            };

            var showResult = dialogFactory.ShowDialog<DocumentErrorMessageWindow>(vm);
            // A dialog closed without a result leaves all state unchanged.
            if (!showResult.HasValue)
            {
                return;
            }

            // Any result other than Ignore or Retry does nothing.
            switch (vm.DialogResult)
            {
                case DocumentErrorDialogResult.Ignore:
                    ProcessIgnoreUploadError(pushUploadNotification: true);
                    break;
                case DocumentErrorDialogResult.Retry:
                    echoingProcess.Upload(EnvelopeId, VersionNumber);
                    break;
            }
        }

        /// <summary>
        /// Clears the failed-upload state in the adapter, then reads the version status back and
        /// feeds it through SetUploadState as a synthetic upload message, so the row shows whatever
        /// status the adapter now reports.
        /// </summary>
        private void ProcessIgnoreUploadError(bool pushUploadNotification)
        {
            documentStatusesAdapter.DropFailedUploadState(EnvelopeId, VersionNumber);
            var versionStatus = documentStatusesAdapter.GetVersionStatus(EnvelopeId, VersionNumber);
            var message = new VersionUploadProgressNotificationMessage(
                    Document.EnvelopeId,
                    versionStatus.VersionNumber,
                    versionStatus.VersionLabel,
                    versionStatus.SaveStatus,
                    versionStatus.LocalTicks,
                    versionStatus.LastUploadDate,
                    versionStatus.BackupFileName)
                { ShouldPushUploadNotification = pushUploadNotification };
            SetUploadState(message);

            UpdateVisualState();

            // Multipart cleanup runs only after the status has been applied, and only when the
            // status holds a cleanup key.
            if (!string.IsNullOrEmpty(versionStatus.MultipartUploadCleanupKey))
            {
                documentUploaderCleanupService.Cleanup(versionStatus.MultipartUploadCleanupKey);
            }
        }

        #endregion

        /// <summary>
        /// Blocks on the semaphore until any earlier message finishes; a message may match several
        /// of the type casts below, and each setter ignores the null it gets when the cast does not
        /// match.
        /// </summary>
        public void ProcessMessage(IVersionNotificationMessage message)
        {
            messagesProcessingSemaphore.Wait();
            try
            {
                // An empty or null label keeps the previous VersionLabel.
                if (!string.IsNullOrEmpty(message.VersionLabel))
                {
                    VersionLabel = message.VersionLabel;
                }

                // This is not an either/or branch: a waiting-for-connection message also goes on
                // to the setters in the else branch below.
                if (message is VersionWaitingForConnectionStateMessage)
                {
                    WaitingForConnectionState();
                }

                // This message is send only if all uploads associated with any versions are stopped because DLP policy failed.
                if (message is VersionDeletedByDlpNotificationMessage)
                {
                    // No notification is pushed for this case, and the version is marked as no
                    // longer present in the echo folder.
                    ProcessIgnoreUploadError(pushUploadNotification: false);
                    ExistsInEchoFolder = false;
                }
                else
                {
                    SetInfo(message as VersionInfoNotificationMessage);
                    SetDownloadState(message as VersionDownloadNotificationMessage);
                    // SetUploadState runs before SetTicks so its staleness check compares the
                    // message against the maximum from earlier messages, not against the message
                    // itself.
                    SetUploadState(message as VersionUploadProgressNotificationMessage);
                    SetTicks(message as VersionTicksNotificationMessageBase);
                }

                UpdateVisualState();
            }
            finally
            {
                messagesProcessingSemaphore.Release();
            }
        }

        /// <summary>
        /// Only marks the version as uploading; it pushes no notification and leaves the progress
        /// value alone.
        /// </summary>
        private void WaitingForConnectionState()
        {
            IsVersionBeingUploaded = true;
            saveStatus = SaveStatus.WaitingForConnections;
        }

        /// <summary>
        /// LocalTicks only ever moves forward: with LocalTicks 500, a message carrying 400 leaves
        /// it at 500. Upload messages advance it only when Uploading or Error, download messages
        /// only while downloading, and any other tick message always.
        /// </summary>
        private void SetTicks(VersionTicksNotificationMessageBase message)
        {
            if (message == null)
            {
                return;
            }
            if (message is VersionUploadProgressNotificationMessage uploadMessage)
            {
                // The upload high-water mark moves up for every upload message, whatever its
                // status.
                uploadNotificationTicks = Math.Max(uploadNotificationTicks, uploadMessage.MessageGeneratedLocalTicks);
                if (uploadMessage.SaveStatus == SaveStatus.Uploading || uploadMessage.SaveStatus == SaveStatus.Error)
                {
                    LocalTicks = Math.Max(LocalTicks, message.LocalTicks);
                }
                return;
            }
            else if (message is VersionDownloadNotificationMessage downloadMessage)
            {
                if (downloadMessage.IsDownloading)
                {
                    LocalTicks = Math.Max(LocalTicks, message.LocalTicks);
                }
                return;
            }

            LocalTicks = Math.Max(LocalTicks, message.LocalTicks);
        }

        private void SetInfo(VersionInfoNotificationMessage message)
        {
            if (message != null)
            {
                Extension = message.Extension;
                // IsEmailItem follows from the extension just set.
                IsEmailItem = FileExtensionHelper.IsMessageExtension(Extension);
            }
        }

        private void SetDownloadState(VersionDownloadNotificationMessage message)
        {
            if (message != null)
            {
                isDownloading = message.IsDownloading;
            }
        }

        /// <summary>
        /// Applies an upload message only if it is at least as new as the last one seen (equal
        /// ticks pass), sets the status and progress, and optionally pushes a
        /// DocumentStatusMessage.
        /// </summary>
        private void SetUploadState(VersionUploadProgressNotificationMessage message)
        {
            if (message != null && message.MessageGeneratedLocalTicks >= uploadNotificationTicks)
            {
                saveStatus = message.SaveStatus;
                IsVersionBeingUploaded = progressSaveStatuses.Contains(saveStatus);

                NotificationStatus notificationState;

                string uploadContent = string.Empty;

                switch (message.SaveStatus)
                {
                    case SaveStatus.Uploading:
                    case SaveStatus.SaveInProcess:
                        uploadContent = Resources.UploadInProgressCaption;
                        notificationState = NotificationStatus.Normal;
                        // Progress never goes backwards while uploading, and a null value counts
                        // as 0: current 40 with a message at 25 stays 40.
                        ProgressValue = Math.Max(ProgressValue.GetValueOrDefault(), message.ProgressPercentage);
                        break;
                    case SaveStatus.WaitingForConnections:
                    case SaveStatus.NeedToBeUploaded:
                        uploadContent = Resources.UploadInProgressCaption;
                        notificationState = NotificationStatus.Normal;
                        ProgressValue = Math.Max(ProgressValue.GetValueOrDefault(), message.ProgressPercentage);
                        break;
                    case SaveStatus.Done:
                        // The lifted comparison is false when lastUploadTime is null, hence the
                        // explicit null test. With last 10:05 and a message at 10:00, the result
                        // is Failed with empty text; without an UploadTime the message is also
                        // treated as Failed.
                        if (message.UploadTime != null && (lastUploadTime <= message.UploadTime.Value || lastUploadTime == null))
                        {
                            uploadContent = Resources.UploadFinishedCaption;
                            notificationState = NotificationStatus.Complete;
                        }
                        else
                        {
                            notificationState = NotificationStatus.Failed;
                        }

                        // The stored time is replaced whenever the message carries one.
                        lastUploadTime = message.UploadTime ?? lastUploadTime;
                        ProgressValue = null;
                        break;
                    case SaveStatus.NewFile:
                        notificationState = NotificationStatus.Failed;
                        // Clearing the time stops GetStatusLabel from showing the checked-in text
                        // for a new file.
                        lastUploadTime = null;
                        ProgressValue = null;
                        break;
                    case SaveStatus.Error:
                        notificationState           = NotificationStatus.Failed;
                        uploadFailureReason         = message.UploadFailureReason;
                        // An Error message without a backup name keeps the one stored earlier,
                        // which ShowErrorDetails and its dialog still use.
                        if (!string.IsNullOrEmpty(message.BackupFileName))
                        {
                            BackupFileName = message.BackupFileName;
                        }

                        ProgressValue = null;
                        break;
                    case SaveStatus.PostProcessing:
                        notificationState = NotificationStatus.Normal;
                        ProgressValue = null;
                        break;
                    default:
                        notificationState = NotificationStatus.Failed;
                        ProgressValue = null;
                        break;
                }

                // When the Document name is empty, the name falls back to the adapter's
                // processed-document status; if that is null too, no notification is pushed.
                if (message.ShouldPushUploadNotification)
                {
                    var processedDocumentName = string.IsNullOrEmpty(document.Name) ?
                        documentStatusesAdapter.GetProcessedDocumentsStatusById(EnvelopeId)?.Name :
                        document.Name;

                    if (processedDocumentName != null)
                    {
                        // The extension falls back the same way when none has been set yet.
                        var processedVersionExtension = string.IsNullOrEmpty(Extension) ?
                            documentStatusesAdapter.GetProcessedVersionStatus(EnvelopeId, VersionNumber)?.Extension :
                            Extension;

                        var statusModel = new NotifyStatusModel
                        {
                            Id = EnvelopeId,
                            Name = processedDocumentName,
                            Version = VersionNumber,
                            VersionLabel = VersionLabel,
                            IsVersionSpecific = true,
                            Extension = processedVersionExtension, 
                            Status = notificationState, 
                            Message = uploadContent
                        };

                        // This local shadows the document field within this block only.
                        var document = new DocumentStatusMessage { Model = statusModel };
                        eventStream.Push(document);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the label by priority: upload in progress, then downloading, then opened, else
        /// null. Because StatusLabel is computed, its change must be raised here by hand.
        /// </summary>
        private void UpdateVisualState()
        {
            // Downloading state depends only on download notification messages and nothing can cancel it explicitly.

            // If the download or upload notification state specified
            if (progressSaveStatuses.Contains(saveStatus))
            {
                statusLabel = saveStatus == SaveStatus.PostProcessing
                    ? Resources.NotificationAreaFinalizingUploadLableCaption
                    : Resources.NotificationAreaUploadingLabelCaption;
            }
            else if (isDownloading)
            {
                statusLabel = Resources.NotificationAreaDownloadingLabelCaption;
            }
            else if (OpenState.IsOpened)
            {
                statusLabel = OpenState.IsReadOnly
                    ? Resources.NotificationAreaOpenedForViewingLabelCaption
                    : Resources.NotificationAreaOpenedForEditingLabelCaption;
            }
            else
            {
                statusLabel = null;
            }

            this.RaisePropertyChanged(x => x.StatusLabel);

            // The failure icon stays hidden while a download is running, even if the last upload
            // failed.
            IsUploadFailedShown = saveStatus == SaveStatus.Error && !isDownloading;
            IsProgressBarVisible = isDownloading || progressSaveStatuses.Contains(saveStatus);
        }

        /// <summary>
        /// A null statusLabel falls back to the checked-in text when an upload time is known,
        /// otherwise to an empty string.
        /// </summary>
        private string GetStatusLabel()
        {
            var openedOrUploadingText = statusLabel;
            if (openedOrUploadingText == null)
            {
                if (lastUploadTime != null)
                {
                    return GetCheckedInLabel(lastUploadTime.Value);
                }

                openedOrUploadingText = string.Empty;
            }

            return openedOrUploadingText;
        }

        /// <summary>
        /// Uploads from an earlier day read as "&lt;checked in&gt; &lt;date&gt; &lt;at&gt;
        /// &lt;time&gt;"; uploads from today leave out the date and read as "&lt;checked in&gt;
        /// &lt;at&gt; &lt;time&gt;".
        /// </summary>
        private string GetCheckedInLabel(DateTime value)
        {
            string checkedInText;
            if (dateTimeHelper.Today > value.Date)
            {
                checkedInText = string.Join(
                    SPACE,
                    Resources.CheckedInLabel,
                    value.ToShortDateString(),
                    Resources.AtLabel,
                    value.ToShortTimeString());
            }
            else
            {
                checkedInText = string.Join(
                    SPACE,
                    Resources.CheckedInLabel,
                    Resources.AtLabel,
                    value.ToShortTimeString());
            }

            return checkedInText;
        }

        /// <summary>
        /// Left empty, so this row shows nothing for the start or finish of the base class's
        /// obtaining process.
        /// </summary>
        protected override void IndicateObtainingProcessStart()
        {
        }

        protected override void IndicateObtainingProcessFinish()
        {
        }

        #region properties

        public DocumentNotificationViewModel Document
        {
            get => document;
            set => this.RaiseAndSetIfChanged(ref document, value);
        }

        public OpenStateNotificationViewModel OpenState
        {
            get => openState;
            set => this.RaiseAndSetIfChanged(ref openState, value);
        }

        public string StatusLabel => GetStatusLabel();

        public bool IsUploadFailedShown
        {
            get => isUploadFailedShown;
            set => this.RaiseAndSetIfChanged(ref isUploadFailedShown, value);
        }

        public bool IsVersionBeingUploaded
        {
            get
            {
                return isVersionBeingUploaded;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref isVersionBeingUploaded, value);
            }
        }

        /// <summary>
        /// One bitmap shared by all instances, created on first access; freezing makes it read-only
        /// and usable from threads other than the one that made it.
        /// </summary>
        private static readonly Lazy<System.Windows.Media.Imaging.BitmapImage> uploadFailImage = new Lazy<System.Windows.Media.Imaging.BitmapImage>(new Func<System.Windows.Media.Imaging.BitmapImage>(() =>
        {
            var bitmap = new System.Windows.Media.Imaging.BitmapImage(new Uri(UPLOAD_FAIL_IMAGE));
            bitmap.Freeze();
            return bitmap;
        }));

        public System.Windows.Media.Imaging.BitmapSource UploadFailImage => uploadFailImage.Value;

        public string BackupFileName { get; set; }

        public IReactiveCommand<object> ShowErrorDetailsCommand { get; private set; }

        /// <summary>
        /// Reads the helper set up in Initialize, so accessing it before Initialize fails.
        /// </summary>
        public override bool IsCheckInMenuVisible => isCheckInMenuVisiblePropertyHelper.Value;

        /// <summary>
        /// Identifier "abc" with version 2 gives "abc_2_Status".
        /// </summary>
        public string DocumentStatusAutomationId => $"{Document.Identifier}_{VersionNumber}_Status";

        #endregion
    }
}
