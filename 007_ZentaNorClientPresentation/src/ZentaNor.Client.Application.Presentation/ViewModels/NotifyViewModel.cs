/*
 * Drives the tray icon's balloons and the Activity Center window by reacting to messages on a
 * global event stream. The constructor subscribes a handler to each message type it cares about:
 * echoing state, auto-update, connection, clipboard results, document and attachment uploads, and
 * add-in and Outlook errors. Each handler either shows a balloon through the notify icon adapter
 * or opens a dialog. Upload starts are held in two lists until a matching finish, logout, lost
 * authentication or going offline, and a repeating timer re-shows them. The notification area
 * window is created on first use and shown through its own dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.Messages.DocumentImport;
using ZentaNor.Client.Common.Contracts.Models.Messages.OpenedDocuments;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ActivityCenter;
using ZentaNor.Client.Presentation.ViewModels.DocumentImport;
using ZentaNor.Client.Presentation.ViewModels.OpenedDocuments;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using ReactiveUI;
using AddinStateAction = ZentaNor.Client.Common.Contracts.Enums.AddinStateAction;
using AutoUpdateState = ZentaNor.Client.Common.Contracts.Enums.AutoUpdateState;
using ConnectionToZentaNorState = ZentaNor.Client.Common.Contracts.Enums.ConnectionToZentaNorState;
using FileNameNormalization = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameNormalization;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// Holds the notification state shared by all subscriptions: the cached notification settings,
    /// the echoing and connection flags that gate upload tracking, and the lazily created windows
    /// and dialogs.
    /// </summary>
    public class NotifyViewModel : ViewModelReactiveObject
    {
        /// <summary>
        /// Extra activation attempts after the first one fails; with the 100 ms pause below, the
        /// window waits at most 500 ms for activation.
        /// </summary>
        private const int MaxRetryActivateCount = 5;
        /// <summary>
        /// Pause in milliseconds between activation attempts, spent with Thread.Sleep on the
        /// calling thread.
        /// </summary>
        private const int RetryActivateTimeout = 100;
        /// <summary>
        /// Seconds between re-shows of the balloons for uploads that are still in progress.
        /// </summary>
        private const int UploadingNotifyInterval = 7;

        private readonly Common.Contracts.Interfaces.IDialogFactory dialogFactory;
        private readonly IInjectionContainer injectionContainer;
        private readonly IAutoUpdateManager autoUpdateManager;
        private readonly IEventStream globalEvents;
        private readonly IRequestLoginProvider loginProvider;
        private readonly INotificationsSettings notificationSettings;
        private readonly IExceptionLogger exceptionLogger;
        private readonly INotifyIconAdapter notifyIconAdapter;
        private readonly IDocumentNotificationsSettingsAdapter documentNotificationsSettingsAdapter;
        private readonly System.Reactive.Concurrency.IScheduler timeBasedOperationsScheduler;
        private readonly IConnectionMonitor connectionMonitor;
        private readonly Windows10Interop.IVirtualDesctopOperations virtualDesctopOperations;

        private bool showLogin;
        /// <summary>
        /// Subscription of the repeating in-progress timer; null means no timer is running, and
        /// TryStartNotificationInterval relies on that to avoid starting a second one.
        /// </summary>
        private IDisposable disposableInterval;
        /// <summary>
        /// False while echoing requires authentication; upload starts are only tracked while it is
        /// true.
        /// </summary>
        private bool isEchoingActive;
        /// <summary>
        /// Last online state received; upload starts are only tracked while it is true, and it
        /// starts as false until an online message arrives.
        /// </summary>
        private bool isInternetConnected;
        private NotificationAreaWindow notificationAreaWindow;
        private NotificationAreaViewModel notificationWindowViewModel;
        /// <summary>
        /// Documents whose upload has started but not finished, matched by
        /// FindNotifyStatusItemModel. The list itself is used as the lock object.
        /// </summary>
        private List<NotifyStatusModel> uploadingStatuses;
        /// <summary>
        /// Attachment uploads in progress, matched case-insensitively by full file path. The list
        /// itself is used as the lock object.
        /// </summary>
        private List<UploadDocumentAttachmentMessage> uploadingDocumentAttachmentStatuses;
        private SaveOutlookErrorWindow saveOutlookErrorWindow;
        private DisabledAddinsDialog disabledAddinsDialog;
        private DisabledAddinsDialogViewModel disabledAddinsDialogViewModel;
        private OpenDocumentsWarningDialog openDocumentsWarningDialog;
        private OpenDocumentsWarningDialogViewModel openDocumentsWarningDialogViewModel;
        private bool showCheckInNotifications;
        private bool showCheckOutNotifications;
        private bool showUploadStartNotifications;
        private bool showUploadInProgressNotifications;
        private bool showUploadSuccessfulNotifications;

        public NotifyViewModel(
            Common.Contracts.Interfaces.IDialogFactory dialogFactory,
            IInjectionContainer injectionContainer,
            IAutoUpdateManager autoUpdateManager,
            IEventStream globalEvents,
            IExceptionLogger exceptionLogger,
            IRequestLoginProvider loginProvider,
            INotificationsSettings notificationSettings,
            INotifyIconAdapter notifyIconAdapter,
            System.Reactive.Concurrency.IScheduler timeBasedOperationsScheduler,
            IConnectionMonitor connectionMonitor,
            IDocumentNotificationsSettingsAdapter documentNotificationsSettingsAdapter,
            Windows10Interop.IVirtualDesctopOperations virtualDesctopOperations)
        {
            this.timeBasedOperationsScheduler = timeBasedOperationsScheduler;
            this.connectionMonitor = connectionMonitor;
            this.injectionContainer = injectionContainer;
            this.autoUpdateManager = autoUpdateManager;
            this.globalEvents = globalEvents;
            this.loginProvider = loginProvider;
            this.dialogFactory = dialogFactory;
            this.notificationSettings = notificationSettings;
            this.exceptionLogger = exceptionLogger;
            this.notifyIconAdapter = notifyIconAdapter;
            this.documentNotificationsSettingsAdapter = documentNotificationsSettingsAdapter;
            this.virtualDesctopOperations = virtualDesctopOperations;
            // The Activity Center view model exists from construction on, even though its window
            // is only created when first needed.
            notificationWindowViewModel = injectionContainer.Resolve<NotificationAreaViewModel>().DisposeWith(this);
            openDocumentsWarningDialogViewModel = injectionContainer.Resolve<OpenDocumentsWarningDialogViewModel>().DisposeWith(this);
            uploadingStatuses = new List<NotifyStatusModel>();
            uploadingDocumentAttachmentStatuses = new List<UploadDocumentAttachmentMessage>();

            // The balloon variant checks authentication on a background task and may show the
            // login window first.
            ShowNotificationAreaFromBaloonCommand =
                ReactiveUI.ReactiveCommand.Create().OnExecuteCompleted(_ => ShowNotificationAreaFromBaloon());

            // Shows the area without forcing it above other windows.
            ShowNotificationAreaCommand =
                ReactiveUI.ReactiveCommand.Create().OnExecuteCompleted(_ => ShowNotificationArea(false));

            this.globalEvents.Of<EchoingStateMessage>()
                .SubscribeUISafe(UpdateEchoingState, exceptionLogger);

            this.globalEvents.Of<AutoUpdateStatusMessage>()
                .SubscribeUISafe(ShowAutoUpdateState, exceptionLogger);

            // Uses SubscribeSafe rather than the UI variant, so the online flag and the clearing
            // of upload lists may run on whatever thread raises the message.
            this.globalEvents.Of<OnlineStateChangedMessage>()
                .SubscribeSafe(
                    onlineChangedMessage => HandleOnlineStateChangedMessage(onlineChangedMessage),
                    exceptionLogger);

            // Clipboard link results are split by IsSuccessful: a success picks a text by link
            // kind, and a failure shows one shared clipboard error.
            this.globalEvents.Of<GetLinkMessage>()
                .Where(
                    message =>
                        message.IsSuccessful)
                .SubscribeUISafe(
                    message =>
                        HandleGetLinkMessageNotification(message),
                    exceptionLogger);

            this.globalEvents.Of<CopyIdMessage>()
                .Where(
                    message =>
                        message.IsSuccessful)
                .SubscribeUISafe(
                    message =>
                        HandleCopyIdMessage(message),
                    exceptionLogger);

            this.globalEvents.Of<GetLinkMessage>()
                .Where(
                    message =>
                        !message.IsSuccessful)
                .SubscribeUISafe(
                    message =>
                        notifyIconAdapter.ShowErrorNotification(
                            Resources.ClipboardIssueMessage),
                    exceptionLogger);

            this.globalEvents.Of<CopyIdMessage>()
                .Where(
                    message =>
                        !message.IsSuccessful)
                .SubscribeUISafe(
                    message =>
                        notifyIconAdapter.ShowErrorNotification(
                            Resources.ClipboardIssueMessage),
                    exceptionLogger);

            this.globalEvents.Of<RenameNdItemNotificationMessage>()
                .SubscribeUISafe(
                    message =>
                        notifyIconAdapter.ShowNotification(message.NotificationMessage),
                    exceptionLogger);

            this.globalEvents.Of<OpenAsNewVersionMessage>()
                .SubscribeUISafe(
                    message =>
                        notifyIconAdapter.ShowNotification(message.Message),
                    exceptionLogger);

            // Logging out drops all tracked uploads, so no in-progress balloons outlive the
            // session.
            this.globalEvents.Of<LogoutMessage>()
                .SubscribeSafe(
                    _ =>
                        CleanUploadingDocumentAndAttachmentsStatuses(),
                    exceptionLogger);

            this.globalEvents.Of<EmailErrorMessage>()
                .SubscribeUISafe(HandleOutlookUploadFailMessage, exceptionLogger);

            // Only Disabled actions reach the handler; whether the dialog opens is then decided by
            // the dialog's view model.
            this.globalEvents.Of<AddinStateMessage>()
                .Where(message => message.Action == AddinStateAction.Disabled)
                .SubscribeUISafe(HandleAddinStateMessage, exceptionLogger);

            this.globalEvents.Of<ShowDisabledAddinsWindowMessage>()
                .SubscribeSafe(
                    _ =>
                        ShowWindow(disabledAddinsDialog),
                    exceptionLogger);

            this.globalEvents.Of<ShowOpenDocumentsWarningWindow>()
                .SubscribeSafe(
                    _ =>
                    {
                        ShowOpenDocumentsWarningDialog();
                    },
                    exceptionLogger);

            this.globalEvents.Of<UploadOnLogoutMessage>()
                .SubscribeSafe(
                    _ =>
                    {
                        notifyIconAdapter.ShowNotification(Resources.UploadOnLogoutMessage);
                    },
                    exceptionLogger);

            this.globalEvents.Of<CopyPathResultMessage>()
                .SubscribeSafe(message =>
                {
                    OnCopyPathResultMessage(message);
                },
                exceptionLogger);

            // Both connection streams filter the same monitor observable, so each state change
            // reaches exactly one of them.
            var connectionRestoredNotification = connectionMonitor.ConnectionStateChangedObservable
                .Where(state => state == ConnectionToZentaNorState.Connected);

            var connectionLostNotification = connectionMonitor.ConnectionStateChangedObservable
                .Where(state => state == ConnectionToZentaNorState.Disconnected);

            // Sample emits only when a Connected arrives and a Disconnected came since the last
            // sample. For example, Disconnected then Connected gives one "restored" balloon, while
            // Connected, Connected gives none.
            connectionLostNotification
                .Sample(connectionRestoredNotification)
                .Where(_ => notificationSettings.OfflineModeNotification.ShowRestored())
                .SubscribeSafe(_ =>
                    notifyIconAdapter.ShowNotification(Resources.ConnectionToZentaNorRestored),
                    exceptionLogger);

            connectionLostNotification
                .Where(_ => notificationSettings.OfflineModeNotification.ShowLost())
                .SubscribeSafe(_ =>
                    notifyIconAdapter.ShowNotification(Resources.ConnectionToZentaNorLost),
                    exceptionLogger);

            // Must run before the upload subscriptions below, because their handlers read the
            // cached show flags.
            LoadDocumentNotificationsSettings();

            // Email and import-session starts are shown at once and are not tracked, so no
            // in-progress re-show follows them.
            globalEvents.Of<DocumentStatusMessage>()
                .Where(message => message.Model?.Status == NotificationStatus.StartedEmail ||
                                  message.Model?.Status == NotificationStatus.StartedImportSession)
                .Select(message => message.Model)
                .SubscribeUISafe(model => notifyIconAdapter.ShowDocumentStatus(model), exceptionLogger);

            globalEvents.Of<DocumentStatusMessage>()
                .Where(message => message.Model?.Status == NotificationStatus.Started)
                .Select(message => message.Model)
                .SubscribeUISafe(model => ProcessDocumentUploadStartMessage(model), exceptionLogger);

            // Check-out balloons read the adapter's current setting at each message rather than
            // the cached flag. ForceShowNotification shows the balloon even when that setting is
            // off.
            globalEvents.Of<DocumentStatusMessage>()
                .Where(message => message.Model?.Status == NotificationStatus.Loading
                                  && (message.Model.ForceShowNotification || documentNotificationsSettingsAdapter.CheckOutNotification))
                .Select(message => message.Model)
                .SubscribeUISafe(model => notifyIconAdapter.ShowDocumentStatus(model), exceptionLogger);

            // Both upload outcomes end tracking. UploadedSilently never shows a balloon, even when
            // successful-upload balloons are on.
            globalEvents.Of<DocumentStatusMessage>()
                .Where(message => message.Model?.Status == NotificationStatus.Uploaded ||
                                  message.Model?.Status == NotificationStatus.UploadedSilently)
                .Select(message => message.Model)
                .SubscribeUISafe(model => ProcessDocumentUploadFinishedMessage(model, showUploadSuccessfulNotifications), exceptionLogger);

            // A failed upload ends too: the version's notification pushes it without a text, its error shows in the Activity Center.
            globalEvents.Of<DocumentStatusMessage>()
                .Where(message => message.Model?.Status == NotificationStatus.Failed)
                .Select(message => message.Model)
                .SubscribeUISafe(model => ProcessDocumentUploadFinishedMessage(model, false), exceptionLogger);

            // A Success status ends tracking the same way as an upload but is gated by the
            // check-in setting.
            globalEvents.Of<DocumentStatusMessage>()
                .Where(message => message.Model?.Status == NotificationStatus.Success)
                .Select(message => message.Model)
                .SubscribeUISafe(model => ProcessDocumentUploadFinishedMessage(model, showCheckInNotifications), exceptionLogger);

            this.globalEvents.Of<UploadDocumentAttachmentMessage>()
                .Where(message => message.SaveStatus == SaveStatus.Started)
                .SubscribeUISafe(message => ProcessDocumentAttachmentUploadStartMessage(message), exceptionLogger);

            this.globalEvents.Of<UploadDocumentAttachmentMessage>()
                .Where(message => message.SaveStatus == SaveStatus.Uploaded || message.SaveStatus == SaveStatus.UploadFailed)
                .SubscribeUISafe(message => ProcessDocumentAttachmentUploadFinishedMessage(message), exceptionLogger);

            globalEvents.Of<PushDocumentImportFinishedNotificationMessage>()
                .SubscribeUISafe(_ => PushDocumentImportSessionUploadFinishedNotification(), exceptionLogger);

            // A new import session opens the area on top and switches to the import tab
            // afterwards.
            this.globalEvents.Of<InitializeDocumentImportSession>()
                .SubscribeSafe(
                    message =>
                    {
                        ShowNotificationArea(true);
                        notificationWindowViewModel.ShowTab(ActivityCenterTab.DocumentImport, false);
                    },
                    exceptionLogger);
        }
        
        
        /// <summary>
        /// Bindable flag that is true while echoing requires authentication; UpdateEchoingState
        /// sets it.
        /// </summary>
        public bool ShowLogin
        {
            get => showLogin;
            set => this.RaiseAndSetIfChanged(ref showLogin, value);
        }

        public IReactiveCommand<object> ShowNotificationAreaFromBaloonCommand { get; set; }

        public IReactiveCommand<object> ShowNotificationAreaCommand { get; set; }

        /// <summary>
        /// In Push mode the area is only raised when it is neither active nor owning a dialog, so
        /// an active or busy window is left alone. Any other setting shows a balloon instead. This
        /// dereferences the window, so the area must already have been created.
        /// </summary>
        private void PushDocumentImportSessionUploadFinishedNotification()
        {
            if (notificationSettings.ImportFinishedNotificationType == ImportFinishedNotificationType.Push)
            {
                if (!notificationAreaWindow.IsActive && notificationAreaWindow.OwnedWindows.Count == 0)
                {
                    notificationWindowViewModel.ShowTab(ActivityCenterTab.DocumentImport, false);
                    ShowNotificationArea(true);
                }
            }
            else
            {
                notifyIconAdapter.ShowNotification(Resources.ImportSessionFinishedBaloonMessage);
            }
        }

        /// <summary>
        /// The dialog is created once and reused; each call only shows and activates it again.
        /// </summary>
        private void ShowOpenDocumentsWarningDialog()
        {
            if (openDocumentsWarningDialog == null)
            {
                openDocumentsWarningDialog = new OpenDocumentsWarningDialog();
                openDocumentsWarningDialog.DataContext = openDocumentsWarningDialogViewModel;
            }

            ShowWindow(openDocumentsWarningDialog);
        }

        /// <summary>
        /// The dialog view model is resolved on the first Disabled message and kept, so it gathers
        /// state across messages. The dialog only appears when ProcessAddinStateMessage returns
        /// true.
        /// </summary>
        private void HandleAddinStateMessage(AddinStateMessage addinStateMessage)
        {
            if (disabledAddinsDialogViewModel == null)
                disabledAddinsDialogViewModel = injectionContainer.Resolve<DisabledAddinsDialogViewModel>();

            if (disabledAddinsDialogViewModel.ProcessAddinStateMessage(addinStateMessage))
            {
                if (disabledAddinsDialog == null)
                {
                    disabledAddinsDialog = new DisabledAddinsDialog();
                    disabledAddinsDialog.DataContext = disabledAddinsDialogViewModel;
                }

                ShowWindow(disabledAddinsDialog);
            }
        }

        /// <summary>
        /// Only the first message's error model initializes the window's view model. Once the
        /// window exists, later messages just show and activate it.
        /// </summary>
        private void HandleOutlookUploadFailMessage(EmailErrorMessage emailErrorMessage)
        {
            if (saveOutlookErrorWindow == null)
            {
                var uploadErrorMessages = new List<UploadErrorModel>()
                {
                    emailErrorMessage.UploadErrorModel
                };
                var saveOutlookErrorViewModel = injectionContainer.Resolve<SaveOutlookErrorViewModel>();
                saveOutlookErrorViewModel.Initialize(uploadErrorMessages);
                saveOutlookErrorWindow = new SaveOutlookErrorWindow();
                saveOutlookErrorWindow.DataContext = saveOutlookErrorViewModel;
            }

            saveOutlookErrorWindow.Show();
            saveOutlookErrorWindow.Activate();
        }

        /// <summary>
        /// After showing and activating, focus is cleared inside the window so no control starts
        /// keyboard-focused. Any exception from the focus calls is logged instead of escaping to
        /// the subscription.
        /// </summary>
        private void ShowWindow(Window window)
        {
            window.Show();
            window.Activate();
            
            try
            {
                System.Windows.Input.FocusManager.SetFocusedElement(System.Windows.Input.FocusManager.GetFocusScope(window), null);
                System.Windows.Input.Keyboard.ClearFocus();
            }
            catch (Exception exception)
            {
                this.exceptionLogger.Log(exception, true, false);
            }                  
        }

        /// <summary>
        /// A start is tracked only if it is new and both echoing and the connection are active. A
        /// repeated start for the same document is ignored and gets no second balloon. The timer is
        /// started or stopped according to the in-progress setting before the entry is added.
        /// </summary>
        private void ProcessDocumentUploadStartMessage(NotifyStatusModel model)
        {
            if (!this.uploadingStatuses.Any(viewModel => FindNotifyStatusItemModel(model, viewModel)) &&
                this.isEchoingActive && this.isInternetConnected)
            {
                TryStartNotificationInterval(showUploadInProgressNotifications);

                if (showUploadStartNotifications)
                {
                    this.notifyIconAdapter.ShowDocumentStatus(model);
                }

                lock (this.uploadingStatuses)
                {
                    this.uploadingStatuses.Add(model);
                }
            }
        }

        /// <summary>
        /// Removal happens whether or not a balloon was shown. A finish with no matching start
        /// removes nothing.
        /// </summary>
        private void ProcessDocumentUploadFinishedMessage(NotifyStatusModel model, bool showNotification)
        {
            if (showNotification && model.Status != NotificationStatus.UploadedSilently)
            {
                this.notifyIconAdapter.ShowDocumentStatus(model);
            }

            FindAndRemoveUploadingStatus(uploadingStatuses, () => uploadingStatuses.FirstOrDefault(viewModel => FindNotifyStatusItemModel(model, viewModel)));
        }

        /// <summary>
        /// Same gating as document starts, but attachments are deduplicated by full path ignoring
        /// case. For example, "C:\A.docx" and "c:\a.DOCX" count as one upload.
        /// </summary>
        private void ProcessDocumentAttachmentUploadStartMessage(UploadDocumentAttachmentMessage message)
        {
            if (!this.uploadingDocumentAttachmentStatuses.Any(i => message.FullFilePath.Equals(i.FullFilePath, StringComparison.OrdinalIgnoreCase)) &&
                   this.isEchoingActive && this.isInternetConnected)
            {
                TryStartNotificationInterval(showUploadInProgressNotifications);

                if (showUploadStartNotifications)
                {
                    this.notifyIconAdapter.ShowDocumentAttachmentStatus(message.DocumentAttachmentName, message.SaveStatus);
                }

                lock (this.uploadingDocumentAttachmentStatuses)
                {
                    this.uploadingDocumentAttachmentStatuses.Add(message);
                }
            }
        }

        /// <summary>
        /// The entry is removed first. A success balloon depends on the setting, while a failure
        /// always opens a modal error dialog.
        /// </summary>
        private void ProcessDocumentAttachmentUploadFinishedMessage(UploadDocumentAttachmentMessage message)
        {
            FindAndRemoveUploadingStatus(uploadingDocumentAttachmentStatuses, () => uploadingDocumentAttachmentStatuses.FirstOrDefault(i => message.FullFilePath.Equals(i.FullFilePath, StringComparison.OrdinalIgnoreCase)));

            if (message.SaveStatus == SaveStatus.Uploaded && showUploadSuccessfulNotifications)
            {
                this.notifyIconAdapter.ShowDocumentAttachmentStatus(message.DocumentAttachmentName, message.SaveStatus);
            }
            else if (message.SaveStatus == SaveStatus.UploadFailed)
            {
                // Builds a version-specific, top-most failure model from the attachment name.
                // Path.GetFileNameWithoutExtension turns "Report.pdf" into "Report".
                var model = new NotifyStatusModel
                {
                    Status = NotificationStatus.Failed,
                    Name = Path.GetFileNameWithoutExtension(message.DocumentAttachmentName),
                    Extension = FileNameNormalization.GetFileExtensionWithoutDot(message.DocumentAttachmentName),
                    Message = message.SaveFailedMessage,
                    IsVersionSpecific = true,
                    IsTopMostWindow = true,
                    BackupFileName = message.BackupFileName
                };
                var documentErrorMessageViewModel = new DocumentErrorMessageViewModel(
                    injectionContainer.Resolve<IProcessesHelper>(),
                    injectionContainer.Resolve<IExceptionLogger>(),
                    injectionContainer.Resolve<ILocalFoldersAccessSettings>(),
                    model);

                dialogFactory.ShowDialog<DocumentErrorMessageWindow>(documentErrorMessageViewModel);
            }
        }

        /// <summary>
        /// The lookup runs inside the lock on the list, so finding and removing happen as one step
        /// against other locked adds and clears. A null result is a no-op.
        /// </summary>
        private void FindAndRemoveUploadingStatus<T>(List<T> uploadingStatusesCollection, Func<T> selectFunc)
        {
            lock (uploadingStatusesCollection)
            {
                var elementToRemove = selectFunc.Invoke();
                if (elementToRemove != null)
                {
                    uploadingStatusesCollection.Remove(elementToRemove);
                }                
            }
        }

        /// <summary>
        /// Matches by Id. If the incoming model is version specific, the Version must match too.
        /// For example, stored Id 5 v3 against incoming Id 5 v2 gives false when version specific
        /// and true otherwise.
        /// </summary>
        private bool FindNotifyStatusItemModel(NotifyStatusModel model, NotifyStatusModel modelToCompare)
        {
            if (modelToCompare.Id == model.Id)
            {
                if (model.IsVersionSpecific)
                {
                    return modelToCompare.Version == model.Version;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Each list is cleared under its own lock, the same objects used by adds and removals.
        /// </summary>
        private void CleanUploadingDocumentAndAttachmentsStatuses()
        {
            lock (this.uploadingStatuses)
            {
                this.uploadingStatuses.Clear();
            }

            lock (this.uploadingDocumentAttachmentStatuses)
            {
                this.uploadingDocumentAttachmentStatuses.Clear();
            }
        }

        /// <summary>
        /// Only NewVersionAvailable, which depends on the update manager's setting, and Downloading
        /// can produce a balloon. Every other state leaves the gate false. The message's own
        /// ShowNotification flag must also be true.
        /// </summary>
        private void ShowAutoUpdateState(AutoUpdateStatusMessage message)
        {
            var showNotification = false;
            var caption = string.Empty;

            switch (message.State)
            {
                case AutoUpdateState.NewVersionAvailable:
                    caption = Resources.NewVersionOfRenviDexIsAvailableCaption;
                    showNotification = this.autoUpdateManager.ShowNewVersionAvailableNotification;
                    break;
                case AutoUpdateState.Downloading:
                    caption = Resources.AutoUpdateDownloadingTitle;
                    showNotification = true;
                    break;
            }

            if (message.ShowNotification && showNotification)
            {
                notifyIconAdapter.ShowNotification(caption);
            }
        }

        /// <summary>
        /// RequireAuthentication turns on the login flag, stops upload tracking, clears tracked
        /// uploads and shows a balloon. Any other state re-enables tracking.
        /// </summary>
        private void UpdateEchoingState(EchoingStateMessage message)
        {
            var echoingState = message.State;
            this.ShowLogin = echoingState == EchoingState.RequireAuthentication;
            this.isEchoingActive = echoingState != EchoingState.RequireAuthentication;
            if (this.ShowLogin)
            {
                CleanUploadingDocumentAndAttachmentsStatuses();
                notifyIconAdapter.ShowNotification(Resources.NotAuthenticatedMessage);
            }
        }

        /// <summary>
        /// The window is created on the calling thread if needed. The show logic then runs directly
        /// when that thread owns the window's dispatcher, or else through a blocking
        /// Dispatcher.Invoke.
        /// </summary>
        private void ShowNotificationArea(bool bringToTheTop)
        {
            InitializeNotificationAreaIfNeeded();

            void ShowNotificationAreaAction()
            {
                // With no owned dialogs the window is restored if minimized or shown otherwise.
                // When it owns dialogs, it is only moved to the active virtual desktop and
                // activated.
                if (this.notificationAreaWindow.OwnedWindows.Count == 0)
                {
                    virtualDesctopOperations.MoveWindowToActiveDesktop(notificationAreaWindow);

                    if (this.notificationAreaWindow.WindowState == WindowState.Minimized)
                    {
                        this.notificationAreaWindow.WindowState = WindowState.Normal;
                    }
                    else
                    {
                        this.notificationAreaWindow.Show();
                    }

                    ActivateNotificationArea(bringToTheTop);
                }
                else
                {
                    virtualDesctopOperations.MoveWindowToActiveDesktop(notificationAreaWindow);
                    ActivateNotificationArea(bringToTheTop);
                }
            }

            if (this.notificationAreaWindow.Dispatcher.CheckAccess())
            {
                ShowNotificationAreaAction();
            }
            else
            {
                this.notificationAreaWindow.Dispatcher.Invoke(ShowNotificationAreaAction);
            }
        }

        private void InitializeNotificationAreaIfNeeded()
        {
            if (this.notificationAreaWindow == null)
            {
                InitializeNotificationArea();
            }
        }

        /// <summary>
        /// Activate is retried until it returns true. The loop makes at most 6 attempts with 5
        /// pauses of 100 ms, and this blocks the thread it runs on.
        /// </summary>
        private void ActivateNotificationArea(bool bringToTheTop = true)
        {            
            for (var i = 0; !this.notificationAreaWindow.Activate() && i < MaxRetryActivateCount; i++)
            {                    
                Thread.Sleep(RetryActivateTimeout);
            }

            // Setting Topmost on and then off raises the window above others without leaving it
            // pinned there.
            if (bringToTheTop)
            {
                this.notificationAreaWindow.Topmost = true;
                this.notificationAreaWindow.Topmost = false;
            }                
        }


        /// <summary>
        /// The login provider must also implement ILoginProvider; otherwise the cast throws
        /// InvalidCastException.
        /// </summary>
        private void ShowLoginWindow()
        {
            ((ILoginProvider)this.loginProvider).ShowLogin();
        }

        /// <summary>
        /// Used after a login attempt, so the area only opens when the login succeeded.
        /// </summary>
        private void ShowNotificationAreaIfLoggedIn()
        {
            if (loginProvider.IsAuthenticated)
            {
                ShowNotificationArea(true);
            }
        }

        /// <summary>
        /// The list view models get the dispatcher of the thread that owns the new window. The
        /// import details screen gets it only when the tab view model is a
        /// DocumentImportTabViewModel. The window also becomes the application's main window.
        /// </summary>
        private void InitializeNotificationArea()
        {
            this.notificationAreaWindow = new NotificationAreaWindow();
            this.notificationWindowViewModel.GroupedByDateNotificationsViewModel.ItemsDispatcher = this.notificationAreaWindow.Dispatcher;
            this.notificationWindowViewModel.CachedDocumentsListViewModel.ItemsDispatcher = this.notificationAreaWindow.Dispatcher;
            this.notificationWindowViewModel.HomeDocumentsListViewModel.ItemsDispatcher = this.notificationAreaWindow.Dispatcher;
            var documentImportDetailsScreenViewModel = (this.notificationWindowViewModel.DocumentImportTabViewModel as DocumentImportTabViewModel)?.DetailsScreenViewModel;
            if (documentImportDetailsScreenViewModel != null)
            {
                documentImportDetailsScreenViewModel.ItemsDispatcher = this.notificationAreaWindow.Dispatcher;
            }

            // Finishing a login inside the area reopens it on top when authentication succeeded.
            this.notificationWindowViewModel.LoginOperationViewModel.LoginProcessFinishedCommand =
                ReactiveCommand
                    .Create()
                    .OnExecuteCompleted((_)=> ShowNotificationAreaIfLoggedIn());
            this.notificationAreaWindow.DataContext = this.notificationWindowViewModel;
            System.Windows.Application.Current.MainWindow = this.notificationAreaWindow;
        }

        /// <summary>
        /// When in-progress balloons are off, any running timer is disposed and cleared. When a
        /// timer already runs, nothing happens. Otherwise every 7 seconds on the given scheduler,
        /// each tracked document and attachment re-shows its balloon, and failures are logged.
        /// </summary>
        private void TryStartNotificationInterval(bool showUploadInProgressNotification)
        {
            if (!showUploadInProgressNotification)
            {
                disposableInterval?.Dispose();
                disposableInterval = null;
                return;
            }

            if (disposableInterval != null)
            {
                return;
            }

            disposableInterval = Observable.Interval(TimeSpan.FromSeconds(UploadingNotifyInterval), this.timeBasedOperationsScheduler)
                .Subscribe(interval =>
                {
                    try
                    {
                        if (this.uploadingStatuses.Any())
                        {
                            foreach (var status in this.uploadingStatuses)
                            {
                                this.notifyIconAdapter.ShowDocumentStatus(status);
                            }
                        }

                        if (this.uploadingDocumentAttachmentStatuses.Any())
                        {
                            foreach (UploadDocumentAttachmentMessage status in this.uploadingDocumentAttachmentStatuses)
                            {
                                this.notifyIconAdapter.ShowDocumentAttachmentStatus(status.DocumentAttachmentName, status.SaveStatus);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        exceptionLogger.Log(exception, true, false);
                    }
                });
        }

        /// <summary>
        /// The window is created before the background task, so it belongs to the calling thread.
        /// The login check and the blocking activation retries then run off that thread.
        /// </summary>
        private void ShowNotificationAreaFromBaloon()
        {
            InitializeNotificationAreaIfNeeded();

            Task.Run(() =>
            {
                if (loginProvider.IsAuthenticated)
                {
                    ShowNotificationArea(false);
                }
                else
                {
                    ShowLoginWindow();
                    ShowNotificationAreaIfLoggedIn();
                }
            });
        }

        private void HandleGetLinkMessageNotification(GetLinkMessage getLinkMessage)
        {
            // Container links take priority over multi-document links; any other link shows the
            // single-document text.
            notifyIconAdapter.ShowNotification(getLinkMessage.IsContainerId ? Resources.ContainerLinkHasBeenCopied : getLinkMessage.IsMultiDocumentLink ? Resources.MultiDocumentLinkHasBeenCopied : Resources.DocumentLinkHasBeenCopied);
        }

        /// <summary>
        /// Going offline drops all tracked uploads. Coming online only re-enables tracking for
        /// later starts.
        /// </summary>
        private void HandleOnlineStateChangedMessage(OnlineStateChangedMessage onlineChangedMessage)
        {
            this.isInternetConnected = onlineChangedMessage.IsOnline;
            if (!this.isInternetConnected)
            {
                CleanUploadingDocumentAndAttachmentsStatuses();
            }
        }

        private void HandleCopyIdMessage(CopyIdMessage copyIdMessage)
        {
            // Container ids take priority over multiple ids; otherwise the single-id text is
            // shown.
            notifyIconAdapter.ShowNotification(
                copyIdMessage.IsContainerId ? Resources.CopyContainerId :
                    copyIdMessage.IsMultiIds ? Resources.CopyMultipleIds : Resources.CopySingleId);
        }

        private void OnCopyPathResultMessage(CopyPathResultMessage message)
        {
            notifyIconAdapter.ShowNotification(message.IsSuccessful
                ? Resources.PathsHasBeenCopied
                : Resources.FailedToCopyPath);
        }
        
        /// <summary>
        /// Caches the notification switches. In-progress balloons need both the start and
        /// in-progress settings; for example, start off and in-progress on gives false. If uploads
        /// are already tracked, the timer is started or stopped to match.
        /// </summary>
        public void LoadDocumentNotificationsSettings()
        {
            this.showCheckInNotifications = documentNotificationsSettingsAdapter.CheckInNotification;
            this.showCheckOutNotifications = documentNotificationsSettingsAdapter.CheckOutNotification;
            this.showUploadStartNotifications = documentNotificationsSettingsAdapter.UploadStartNotification;
            this.showUploadInProgressNotifications = showUploadStartNotifications && documentNotificationsSettingsAdapter.UploadInProgressNotification;
            this.showUploadSuccessfulNotifications = documentNotificationsSettingsAdapter.UploadSuccessfulNotification;

            if (uploadingStatuses.Any() || uploadingDocumentAttachmentStatuses.Any())
            {
                TryStartNotificationInterval(showUploadInProgressNotifications);
            }
        }

        /// <summary>
        /// Only when the area is pinned on startup: the virtual desktop COM objects are set up,
        /// then the window is created and shown minimized.
        /// </summary>
        public void InitializeNotificationAreaWindow()
        {
            if (this.notificationSettings.PinActivityCenterOnStartup)
            {
                this.virtualDesctopOperations.InitializeVirtualDesctopComObjects();
                InitializeNotificationAreaIfNeeded();
                notificationAreaWindow.WindowState = WindowState.Minimized;
                notificationAreaWindow.Show();
            }
        }

        /// <summary>
        /// Releases the COM objects created in InitializeNotificationAreaWindow.
        /// </summary>
        public void ReleaseResources()
        {
            this.virtualDesctopOperations.ReleaseVirtualDesctopComObjects();
        }
    }
}
