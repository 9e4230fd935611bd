/*
 * Presents one document version as an entry in a notification area: it builds the version's
 * commands, turns version notification messages into upload, download and open state, and derives
 * the status label, progress bar and failure icon from that state. Initialize must run after
 * construction and before any command is bound, and Document, DocumentNameViewModel and OpenState
 * must be assigned before messages arrive. ProcessMessage is the single entry point for incoming
 * messages. It updates the shared fields (saveStatus, isDownloading, lastUploadTime, LocalTicks)
 * and then recomputes the visible state. Upload changes can also be pushed onward as
 * DocumentStatusMessage notifications on the event stream.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Common.Models.Messages;
using ZentaNor.Client.Common.Models.Messages.NotificationArea;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.Views;
using ReactiveUI;
using System.Reactive;
using EntryNameViewModel = ZentaNor.Client.Presentation.ViewModels.Renaming.EntryNameViewModel;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class DocumentVersionNotificationViewModel : ReactiveObject
    {
        /// <summary>
        /// A single image shared by every instance, created on first use. Freezing makes the WPF
        /// bitmap immutable so bindings on any thread can read it.
        /// </summary>
        private static readonly Lazy<BitmapImage> uploadFailImage = new Lazy<BitmapImage>(() =>
        {
            var bitmapImage = new BitmapImage(new Uri(@"pack://application:,,,/ZentaNor.Client.Presentation;component/Images/error_sign.jpg"));
            bitmapImage.Freeze();
            return bitmapImage;
        });

        /// <summary>
        /// Passed to the versions-and-attachments dialog as its filter argument; the list is
        /// comma-separated with no spaces.
        /// </summary>
        private const string DOCUMENT_TYPE_FILTER = "csv,dif,doc,dochtml,docm,docx,docxml,dot,dothtml,dotm,dotx,dqy,eml,hol,ics,iqy,msg,odc,odp,ods,odt,oft,pot,pothtml,potm,potx,ppa,ppam,pps,ppsm,ppsx,ppt,ppthtml,pptm,pptx,pptxml,pst,pwz,rtf,sldm,sldx,slk,slw,thmx,vcf,vcs,wbk,wiz,xla,xlam,xlb,xlc,xlk,xll,xlm,xls,xlsb,xlshtml,xlsm,xlsx,xlt,xlthtml,xltm,xltx,xlw,xnk";
        private const string UPLOAD_FAIL_IMAGE = @"pack://application:,,,/ZentaNor.Client.Presentation;component/Images/error_sign.jpg";
        private const string SPACE = " ";

        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly IDialogFactory dialogFactory;
        private readonly ViewModelFactory viewModelFactory;
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// The save statuses treated as "in progress": they drive IsVersionBeingUploaded, the
        /// uploading label and the progress bar.
        /// </summary>
        private readonly SaveStatus[] progressSaveStatuses = { SaveStatus.Uploading, SaveStatus.Updating };
        private readonly IEventStream eventStream;
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IDateTimeHelper dateTimeHelper;
        private readonly IDocumentStatusesAdapter documentStatusesAdapter;
        private readonly IEchoingProcess echoingProcess;
        private string extension;
        private string statusLabel;
        private int? progressValue;
        /// <summary>
        /// Backing field for LocalTicks; SetTicks only ever raises it.
        /// </summary>
        private long localTicks;
        private bool isProgressBarVisible;
        private bool isDownloading;
        private bool isUploadFailedShown;
        private SaveStatus saveStatus;
        /// <summary>
        /// Backing field for Document; SetUploadState reads it directly, so it must be set before
        /// an upload message is pushed.
        /// </summary>
        private DocumentNotificationViewModel document;
        private EntryNameViewModel documentNameViewModel;
        private OpenStateNotificationViewModel openState;
        private ObservableAsPropertyHelper<bool> isCheckInMenuVisiblePropertyHelper;
        /// <summary>
        /// Time of the most recent accepted upload. It is cleared by SaveStatus.None and read by
        /// GetStatusLabel to build the "checked in" text.
        /// </summary>
        private DateTime? lastUploadTime;
        private bool isVersionBeingUploaded;

        /// <summary>
        /// Only stores the dependencies; commands and subscriptions are created in Initialize, so
        /// every command property is null until Initialize runs.
        /// </summary>
        public DocumentVersionNotificationViewModel( IEchoingServiceAdapter echoingServiceAdapter, IExceptionLogger exceptionLogger, IDialogFactory dialogFactory, ViewModelFactory viewModelFactory, IEventStream eventStream, INdFileExplorerAdapter ndFileExplorerAdapter, IDateTimeHelper dateTimeHelper, IDocumentStatusesAdapter documentStatusesAdapter, IEchoingProcess echoingProcess)
        {
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.dialogFactory = dialogFactory;
            this.viewModelFactory = viewModelFactory;
            this.exceptionLogger = exceptionLogger;
            this.eventStream = eventStream;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.dateTimeHelper = dateTimeHelper;
            this.documentStatusesAdapter = documentStatusesAdapter;
            this.echoingProcess = echoingProcess;
        }

        /// <summary>
        /// Fixes the identity of the version (envelope id and number), which all requests below
        /// use. It then wires the commands and the two reactive subscriptions.
        /// </summary>
        public void Initialize(string envelopeId, int versionNumber)
        {
            EnvelopeId = envelopeId;

            VersionNumber = versionNumber;

            // Emits false while the document name is being edited, disabling the commands that
            // take it. WhenAnyValue follows the chain, so it re-evaluates when
            // DocumentNameViewModel itself is replaced.
            var canExecuteVersionActions =
                this.WhenAnyValue(vm => vm.DocumentNameViewModel.IsRenamingInProgress, value => !value);

            OpenForEditing = ReactiveCommand.Create(canExecuteVersionActions).OnExecuteCompletedSafe(_ => OpenDocumentVersion(), exceptionLogger);

            OpenAsReadOnly = ReactiveCommand.Create(canExecuteVersionActions).OnExecuteCompletedSafe(_ => OpenDocumentVersionAsReaOnly(), exceptionLogger);

            OpenAsNewDocument = ReactiveCommand.Create(canExecuteVersionActions).OnExecuteCompletedSafe(_ => OpenDocumentVersionAsNewDocument(), exceptionLogger);

            // The info and options dialogs and, further down, GetLink and ShowErrorDetails have no
            // can-execute condition, so they stay available during renaming.
            ShowVersionInfoCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => ShowVersionInformationDialog(), exceptionLogger);

            ShowVersionOptionsDialogCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ => ShowVersionOptionsDialog(), exceptionLogger);

            // Printing reuses the read-only open path with the print flag set instead of a
            // separate request type.
            Print = ReactiveCommand.Create(canExecuteVersionActions).OnExecuteCompletedSafe(x => OpenDocumentVersionAsReaOnly(true), exceptionLogger);

            CheckIn = ReactiveCommand.Create(canExecuteVersionActions).OnExecuteCompletedSafe(_ =>
            {
                // Check-in is not performed here; the request is only announced on the event
                // stream for another handler to carry out.
                eventStream.Push(new DocumentCheckInNotificationMessage( EnvelopeId, VersionNumber ));
            }, exceptionLogger);

            GetLink = ReactiveCommand.Create().OnExecuteCompletedSafe(_ =>
            {
                // Uses Document.Identifier, not EnvelopeId, as the key for the link.
                ndFileExplorerAdapter.CopyDocumentLinkToClipboard(Document.Identifier);
            }, exceptionLogger);

            ShowErrorDetailsCommand = ReactiveCommand.Create().OnExecuteCompletedSafe(_ =>
            {
                ShowErrorDetails();
            }, exceptionLogger);

            OpenAsNewVersionCommand = ReactiveCommand.Create(canExecuteVersionActions).OnExecuteCompletedSafe(x => OpenAsNewVersion(), exceptionLogger);

            // True only when the version is opened and not read-only. The value starts as false
            // and is delivered on the main thread scheduler, so the binding updates on the UI
            // thread.
            this.WhenAnyValue(vm => vm.OpenState.IsOpened, vm => vm.OpenState.IsReadOnly, (isOpened, isReadOnly) => isOpened && !isReadOnly)
                .ToProperty(this, vm => vm.IsCheckInMenuVisible, out isCheckInMenuVisiblePropertyHelper, false, RxApp.MainThreadScheduler);

            // Keeps the rename editor's original name in step with the document's name, so a
            // rename started later compares against the current name.
            this.WhenAnyValue(vm => vm.Document.Name)
                .SubscribeUISafe(value =>
                {
                    DocumentNameViewModel.UpdateOriginalName(value);
                }, exceptionLogger);
        }

        /// <summary>
        /// Asks the service adapter to open this version in NewVersion mode; the result is handled
        /// outside this class.
        /// </summary>
        private void OpenAsNewVersion()
        {
            var request = new ObtainDocumentWorkerRequest
            {
                Id = EnvelopeId,
                Mode = ObtainDocumentMode.NewVersion,
                Version = VersionNumber
            };

            echoingServiceAdapter.OpenDocument(request);
        }

        /// <summary>
        /// Builds the upload error dialog for this version and acts on the user's choice.
        /// </summary>
        private void ShowErrorDetails()
        {
            string message;
            // Without a backup file the message has no file name to show. Otherwise the id and
            // version parts are removed from the backup name before it is formatted into the
            // message.
            if (string.IsNullOrEmpty(BackupFileName))
            {
                message = Resources.UploadFailedErrorDetailsWithoutBackupMessage;
            }
            else
            {
                var fileName = FileNameNormalization.GetFileNameWithoutIdAndVersion(BackupFileName);
                message = string.Format(Resources.UploadFailedErrorDetailsMessage, fileName);
            }

            var notifyStatusModel = new NotifyStatusModel
            {
                Message = message,
                Extension = Extension,
                Name = Document.Name,
                BackupFileName = BackupFileName,
                IsVersionSpecific = true,
                IsTopMostWindow = true,
                Version = VersionNumber,
                Id = EnvelopeId
            };

            var viewModel = new DocumentErrorMessageViewModel( InjectionContainer.Current, notifyStatusModel)
            {
                IsUploadErrorIncludesAdditionalActions = true,
                IsRetryVisible = echoingProcess.EchoExists(EnvelopeId, VersionNumber)
            };

            var result = dialogFactory.ShowDialog<DocumentErrorMessageWindow>(viewModel);
            // A null dialog result means the dialog closed with no answer, and nothing is done.
            // Any DialogResult other than Ignore or Retry also falls through with no action.
            if (!result.HasValue)
            {
                return;
            }

            switch (viewModel.DialogResult)
            {
                case DocumentErrorDialogResult.Ignore:
                    ProcessIgnoreUploadError();
                    break;
                case DocumentErrorDialogResult.Retry:
                    echoingProcess.Upload(EnvelopeId, VersionNumber);
                    break;
            }
        }

        /// <summary>
        /// Clears the failed-upload state in the status store, then reads the version's current
        /// status back and replays it as an upload progress message. That way saveStatus,
        /// BackupFileName and the pushed notification all reflect the state after the drop, not the
        /// old failure.
        /// </summary>
        private void ProcessIgnoreUploadError()
        {
            documentStatusesAdapter.DropFailedUploadState(Document.EnvelopeId, VersionNumber, null);
            var versionStatus = documentStatusesAdapter.GetVersionStatus(Document.EnvelopeId, VersionNumber);
            var uploadProgressNotificationMessage = new VersionUploadProgressNotificationMessage(
                Document.EnvelopeId,
                versionStatus.VersionNumber,
                versionStatus.SaveStatus,
                versionStatus.LocalTicks,
                versionStatus.LastUploadDate,
                versionStatus.BackupFileName);

            SetUploadState(uploadProgressNotificationMessage, true);
            // SetUploadState does not refresh the label or indicators on its own, so this call is
            // needed to hide the failure icon.
            UpdateVisualState();
        }

        public ZentaNor.Client.Presentation.ViewModels.DocumentNotificationViewModel Document
        {
            get { return document; }
            set { this.RaiseAndSetIfChanged(ref document, value); }
        }

        public ZentaNor.Client.Presentation.ViewModels.Renaming.EntryNameViewModel DocumentNameViewModel
        {
            get { return documentNameViewModel; }
            set { this.RaiseAndSetIfChanged(ref documentNameViewModel, value); }
        }

        public OpenStateNotificationViewModel OpenState
        {
            get { return openState; }
            set { this.RaiseAndSetIfChanged(ref openState, value); }
        }

        public string EnvelopeId { get; private set; }

        public int VersionNumber { get; private set; }

        public string Extension
        {
            get { return extension; }
            set { this.RaiseAndSetIfChanged(ref extension, value); }
        }

        public long LocalTicks
        {
            get { return localTicks; }
            set { this.RaiseAndSetIfChanged(ref localTicks, value); }
        }

        /// <summary>
        /// Computed on every read; UpdateVisualState raises the change notification by hand because
        /// this property has no setter.
        /// </summary>
        public string StatusLabel => GetStatusLabel();
        public bool IsProgressBarVisible
        {
            get { return isProgressBarVisible; }
            set { this.RaiseAndSetIfChanged(ref isProgressBarVisible, value); }
        }

        public int? ProgressValue
        {
            get { return progressValue; }
            set { this.RaiseAndSetIfChanged(ref progressValue, value); }
        }

        public bool IsUploadFailedShown
        {
            get { return isUploadFailedShown; }
            set { this.RaiseAndSetIfChanged(ref isUploadFailedShown, value); }
        }

        public bool IsVersionBeingUploaded
        {
            get { return isVersionBeingUploaded; }
            set { this.RaiseAndSetIfChanged(ref isVersionBeingUploaded, value); }
        }

        /// <summary>
        /// Returns the shared frozen bitmap; the first read creates it.
        /// </summary>
        public BitmapSource UploadFailImage => uploadFailImage.Value;

        /// <summary>
        /// Kept when an upload-failed message has no backup name, so an earlier value survives
        /// later failures.
        /// </summary>
        public string BackupFileName { get; set; }

        /// <summary>
        /// versionNumber lets the versions dialog open other versions of the same envelope. When it
        /// is null, this view model's own version is opened.
        /// </summary>
        private void OpenDocumentVersion(int? versionNumber = null)
        {
            var request = new ObtainDocumentWorkerRequest
            {
                Id = EnvelopeId,
                Version = versionNumber ?? VersionNumber,
                Mode = ObtainDocumentMode.Open
            };

            echoingServiceAdapter.OpenDocument(request);
        }

        private void OpenDocumentVersionAsNewDocument()
        {
            // The dialog view model is resolved from the container each time, so every invocation
            // gets the state that registration provides.
            var model = InjectionContainer.Current.Resolve<SaveContainerSelectionDialogViewModel>();
            model.Initialize(Resources.SelectLocationDialogTitle, Resources.SaveButtonCaption, EnvelopeId, document.Name, Extension, VersionNumber);

            var result = dialogFactory.ShowDialog<ContainerSelectionDialog>(model);
            // NullCheck turns a null dialog result into false, so only an explicit true opens the
            // newly created document. That document is opened by its own id and version, not this
            // envelope's.
            if (result.NullCheck(i => i.Value, false))
            {
                var request = new ObtainDocumentWorkerRequest
                {
                    Id = model.CreatedDocument.Id,
                    Version = model.CreatedDocument.Version,
                    Mode = ObtainDocumentMode.Open
                };

                echoingServiceAdapter.OpenDocument(request);
            }
        }

        private void OpenDocumentVersionAsReaOnly(bool isPrintRequest = false)
        {
            var request = new ObtainDocumentWorkerRequest
            {
                Id = EnvelopeId,
                Version = VersionNumber,
                Mode = ObtainDocumentMode.ReadOnly,
                IsPrintRequest = isPrintRequest,
            };

            echoingServiceAdapter.OpenDocument(request);
        }

        /// <summary>
        /// Each message is cast to every handled subtype, and a handler that receives null does
        /// nothing. One message can therefore feed several handlers, for example an upload message
        /// that is also a ticks message. The visual state is recomputed only after all fields are
        /// updated.
        /// </summary>
        public void ProcessMessage(VersionNotificationMessageBase message, bool shouldPushUploadingNotification = true)
        {
            SetInfo(message as VersionInfoNotificationMessage);
            SetDownloadState(message as VersionDownloadNotificationMessage);
            SetUploadState(message as VersionUploadProgressNotificationMessage, shouldPushUploadingNotification);
            SetTicks(message as VersionTicksNotificationMessageBase);
            UpdateVisualState();
        }

        /// <summary>
        /// LocalTicks only grows. With LocalTicks at 500 and a message carrying 300, it stays at
        /// 500. Upload messages count only while uploading or failed, download messages only while
        /// downloading, and other tick messages always count.
        /// </summary>
        private void SetTicks(VersionTicksNotificationMessageBase message)
        {
            if (message == null)
            {
                return;
            }

            var uploadMessage = message as VersionUploadProgressNotificationMessage;
            if (uploadMessage != null)
            {
                if (uploadMessage.SaveStatus == SaveStatus.Uploading || uploadMessage.SaveStatus == SaveStatus.UploadFailed)
                {
                    LocalTicks = Math.Max(LocalTicks, message.LocalTicks);
                }
            }
            else
            {
                var downloadMessage = message as VersionDownloadNotificationMessage;
                if (downloadMessage != null)
                {
                    if (downloadMessage.IsDownloading)
                    {
                        LocalTicks = Math.Max(LocalTicks, message.LocalTicks);
                    }
                }
                else
                {
                    LocalTicks = Math.Max(LocalTicks, message.LocalTicks);
                }
            }
        }

        private void SetInfo(VersionInfoNotificationMessage message)
        {
            if (message != null)
            {
                Extension = message.Extension;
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
        /// Records the save status and maps it to a notification status and caption. When asked, it
        /// then pushes the result as a DocumentStatusMessage. A null message leaves all state
        /// unchanged.
        /// </summary>
        private void SetUploadState(VersionUploadProgressNotificationMessage message, bool shouldPushUploadingNotification = true)
        {
            if (message != null)
            {
                saveStatus = message.SaveStatus;

                // Set before the switch, so it follows every status, including ones handled by the
                // default branch.
                IsVersionBeingUploaded = progressSaveStatuses.Contains(saveStatus);

                var notificationStatus = NotificationStatus.Success;
                string reason = string.Empty;

                switch (message.SaveStatus)
                {
                    case SaveStatus.Uploading:
                    {
                        reason = Resources.UploadInProgressCaption;
                        notificationStatus = NotificationStatus.Loading;

                        break;
                    }
                    case SaveStatus.Updating:
                    {
                        reason = Resources.UploadInProgressCaption;
                        notificationStatus = NotificationStatus.Loading;
                        // Progress never goes back while updating. With no value it starts from 0:
                        // a 40% message gives 40, and a later 30% keeps 40.
                        ProgressValue = Math.Max(ProgressValue ?? 0, message.ProgressPercentage);

                        break;
                    }
                    case SaveStatus.Uploaded:
                    {
                        // The null check on lastUploadTime is needed because a lifted comparison
                        // with null is false. Without it the first upload would be reported as
                        // Skipped. An upload time that is missing or earlier than the last known
                        // one is marked Skipped.
                        if (message.UploadTime.HasValue && (lastUploadTime <= message.UploadTime.Value || !lastUploadTime.HasValue))
                        {
                            reason = Resources.UploadFinishedCaption;
                            notificationStatus = NotificationStatus.Success;
                        }
                        else
                        {
                            notificationStatus = NotificationStatus.Skipped;
                        }

                        // A message without an upload time keeps the previous time; progress is
                        // cleared because the upload has ended.
                        lastUploadTime = message.UploadTime ?? lastUploadTime;
                        ProgressValue = null;
                        break;
                    }
                    case SaveStatus.None:
                    {
                        notificationStatus = NotificationStatus.Skipped;

                        // Clearing the last upload time makes GetStatusLabel fall back to an empty
                        // string once no other label applies.
                        lastUploadTime = null;
                        ProgressValue = null;

                        break;
                    }
                    case SaveStatus.UploadFailed:
                    {
                        notificationStatus = NotificationStatus.Skipped;

                        if (!string.IsNullOrEmpty(message.BackupFileName))
                        {
                            BackupFileName = message.BackupFileName;
                        }
                        ProgressValue = null;
                        break;
                    }
                    default:
                    {
                        notificationStatus = NotificationStatus.Skipped;
                        ProgressValue = null;

                        break;
                    }
                }

                // The name falls back to the processed-documents store when the document has none.
                // If neither source yields a name, no notification is pushed at all.
                if (shouldPushUploadingNotification)
                {
                    var name = string.IsNullOrEmpty(document.Name)
                        ? documentStatusesAdapter.GetProcessedDocumentsStatusById(EnvelopeId)
                            .NullCheck(ds => ds.Name, null)
                        : document.Name;

                    if (name != null)
                    {
                        // This local shadows the field, so this.extension refers to the stored
                        // field and the store is queried only when that field is empty.
                        var extension = string.IsNullOrEmpty(this.extension)
                            ? documentStatusesAdapter.GetProcessedVersionStatus(EnvelopeId, VersionNumber)
                                .NullCheck(vs => vs.Extension, null)
                            : Extension;

                        var notifyStatusModel = new NotifyStatusModel
                        {
                            Id = EnvelopeId,
                            Name = name,
                            Version = VersionNumber,
                            IsVersionSpecific = true,
                            Extension = extension,
                            Status = notificationStatus,
                            Message = reason
                        };

                        eventStream.Push(new DocumentStatusMessage { Model = notifyStatusModel });
                    }
                }
            }
        }

        /// <summary>
        /// The label is chosen by priority: upload in progress, then downloading, then opened
        /// (viewing or editing), else null. OpenState must be non-null here, or the opened check
        /// throws.
        /// </summary>
        private void UpdateVisualState()
        {
            if (progressSaveStatuses.Contains(saveStatus))
            {
                statusLabel = Resources.NotificationAreaUploadingLabelCaption;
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
                // A null label lets GetStatusLabel show the checked-in time instead.
                statusLabel = null;
            }

            this.RaisePropertyChanged(x => x.StatusLabel);

            // A download in progress hides the failure icon even while the saved status is still
            // UploadFailed.
            IsUploadFailedShown = (saveStatus == SaveStatus.UploadFailed) && !isDownloading;
            IsProgressBarVisible = isDownloading || progressSaveStatuses.Contains(saveStatus);
        }

        private string GetStatusLabel()
        {
            // Order of precedence: the explicit label, then the checked-in time if one is known,
            // then an empty string.
            return statusLabel ?? (lastUploadTime.HasValue ? GetCheckedInLabel(lastUploadTime.Value) : string.Empty);
        }

        /// <summary>
        /// Omits the date when the upload was today or later. Assuming the Today helper reflects
        /// the current day, an upload at 09:15 today reads as the check-in caption, the "at"
        /// caption and the short time. One from an earlier day also includes the short date before
        /// "at".
        /// </summary>
        private string GetCheckedInLabel(DateTime value)
        {
            return dateTimeHelper.Today <= value.Date
                ? string.Join(SPACE, Resources.CheckedInLabel, Resources.AtLabel, value.ToShortTimeString())
                : string.Join(SPACE, Resources.CheckedInLabel, value.ToShortDateString(), Resources.AtLabel, value.ToShortTimeString());
        }

        public IReactiveCommand<object> OpenForEditing { get; private set; }


        public IReactiveCommand<object> ShowVersionInfoCommand { get; private set; }


        public IReactiveCommand<object> ShowVersionOptionsDialogCommand { get; private set; }

        public IReactiveCommand<object> OpenAsReadOnly { get; private set; }

        public IReactiveCommand<object> OpenAsNewDocument { get; private set; }

        public IReactiveCommand<object> Print { get; private set; }

        public IReactiveCommand<object> CheckIn { get; private set; }

        public IReactiveCommand<object> GetLink { get; private set; }

        public IReactiveCommand<object> ShowErrorDetailsCommand { get; private set; }

        public IReactiveCommand<object> OpenAsNewVersionCommand { get; private set; }

        public bool IsCheckInMenuVisible
        {
            get
            {
                // Reads the helper that Initialize creates, so reading this before Initialize
                // throws a NullReferenceException.
                return isCheckInMenuVisiblePropertyHelper.Value;
            }
        }

        private void ShowVersionInformationDialog()
        {
            var model = viewModelFactory.CreateVersionInformationDialogViewModelExtended(EnvelopeId, VersionNumber);
            dialogFactory.ShowDialog<VersionInformationDialogExtended>(model);
        }

        /// <summary>
        /// Opens the versions-and-attachments dialog for this envelope. After an OK result it opens
        /// every checked version and every checked attachment.
        /// </summary>
        private void ShowVersionOptionsDialog()
        {
            var model = viewModelFactory.CreateVersionsDetailDialogViewModelForNotificationArea(Document.EnvelopeId, Document.Identifier, Document.Name, true, true, Resources.Open, DOCUMENT_TYPE_FILTER);
            model.VersionDetailsDialogTitle = Resources.VersionsAndAttachmentsCaption;

            // Show dialog
            var result = dialogFactory.ShowDialog<VersionsDetailDialogWindow>(model);
            // Both a true dialog result and an Ok result are required; closing the window any
            // other way opens nothing.
            if (result.HasValue
                && result.Value
                && model.Result == DialogResult.Ok)
            {
                if (model.CheckedVersions.NullCheck(versions => versions.Any(), false))
                {
                    // Each checked version is opened through its own Open request, one request per
                    // version.
                    model.CheckedVersions.ForEach(version => this.OpenDocumentVersion(version.VersionItem.Number));
                }
                
                if (model.CheckedAttachments.NullCheck(attachments => attachments.Any(), false))
                {
                    // Attachment requests all use the storage info of the first
                    // VersionItemViewModel in the list. First throws if the list has no such item.
                    var storageItemVersionInfo = model.ExistingVersions.Items.OfType<VersionItemViewModel>().First().FileItem.Model;

                    var requests = model.CheckedAttachments
                        .Select(attachment =>
                            new ObtainDocumentWorkerRequest
                            {
                                AttachmentInfo = new StorageItemAttacmentInfo(storageItemVersionInfo, attachment.AttachmentItem),
                                Mode = ObtainDocumentMode.ReadOnlyAttachment
                            })
                        .ToList();

                    // All attachment requests are sent in one call, each in read-only attachment
                    // mode.
                    echoingServiceAdapter.OpenReadOnlyAttachments(requests);
                }
            }
        }
    }
}
