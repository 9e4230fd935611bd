/*
 * Gives a document row in the activity center context-menu commands: they obtain the document
 * through the echoing service adapter in a chosen mode, copy its link or ID, start e-mails, or
 * open version dialogs. InitializeDocumentData must run before the commands are used, because it
 * creates every command except CheckIn. Each opening path goes through OpenVersion, which may ask
 * for confirmation, and then Obtain. Obtain shows the progress bar and hides it again from a
 * callback when obtaining finishes. Subclasses choose the default version, whether e-mails carry
 * the official one, and how progress is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.Renaming;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Enums.V2;
using ReactiveUI;
using ObtainDocumentWorkerRequest = ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest;

namespace ZentaNor.Client.Presentation.ViewModels.ActivityCenter
{
    /// <summary>
    /// A document entry of an activity center list and the actions of its context menu: open (for editing, read-only, as a
    /// new version), print, copy its link or ID, send it or its link by e-mail, and its versions and version details.
    /// </summary>
    public abstract class DocumentWithContextMenuViewModelBase : EnvelopeListItemViewModel
    {
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly IDialogFactory dialogFactory;
        private readonly ViewModelFactory viewModelFactory;
        private readonly IEventStream eventStream;
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly INotificationsSettingsAdapter notificationsSettingsAdapter;
        private readonly IDlpRuleChecker dlpRuleChecker;
        private readonly IDocumentActualityOfContentConfirmationHelper documentActualityOfContentConfirmationHelper;

        /// <summary>
        /// Passed to the versions dialog as its document type filter; it stays null unless a
        /// subclass sets it.
        /// </summary>
        protected string documentTypeFilter;

        private string name;
        private string extension;
        private string identifier;
        private int versionNumber;
        private string versionLabel;
        private bool isEmailItem;
        private bool isEnabled;
        private int? progressValue;
        private bool isProgressBarVisible;
        private DocumentNameViewModel documentNameViewModel;

        protected DocumentWithContextMenuViewModelBase(IEchoingServiceAdapter echoingServiceAdapter,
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
            IDocumentActualityOfContentConfirmationHelper documentActualityOfContentConfirmationHelper)
        {
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.dialogFactory = dialogFactory;
            this.viewModelFactory = viewModelFactory;
            this.eventStream = eventStream;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.notificationsSettingsAdapter = notificationsSettingsAdapter;
            this.dlpRuleChecker = dlpRuleChecker;
            this.documentActualityOfContentConfirmationHelper = documentActualityOfContentConfirmationHelper;
            ExceptionLogger = exceptionLogger;
        }

        /// <summary>
        /// Sets the document the entry stands for and makes its commands; they can run while <paramref name="isOnline"/> last told true.
        /// </summary>
        protected virtual void InitializeDocumentData(string envelopeId, int? versionNumber, IObservable<bool> isOnline)
        {
            // A missing version number is stored as 0. The commands below never read
            // VersionNumber; they use GetDefaultVersionNumber.
            EnvelopeId = envelopeId;
            VersionNumber = versionNumber ?? 0;

            // Commands built from isOnline are enabled only while its latest value is true. The
            // executed value is ignored, and handler exceptions go to ExceptionLogger. The four
            // opening commands differ only in obtain mode; Print obtains read-only with printing
            // requested.
            OpenForEditing = ReactiveCommand.Create(isOnline)
                .OnExecuteCompletedSafe(_ => OpenVersion(GetDefaultVersionNumber(), version => Obtain(version, ObtainDocumentMode.Checkout)), ExceptionLogger);
            OpenAsReadOnly = ReactiveCommand.Create(isOnline)
                .OnExecuteCompletedSafe(_ => OpenVersion(GetDefaultVersionNumber(), version => Obtain(version, ObtainDocumentMode.ReadOnly)), ExceptionLogger);
            Print = ReactiveCommand.Create(isOnline)
                .OnExecuteCompletedSafe(_ => OpenVersion(GetDefaultVersionNumber(), version => Obtain(version, ObtainDocumentMode.ReadOnly, true)), ExceptionLogger);
            OpenAsNewVersionCommand = ReactiveCommand.Create(isOnline)
                .OnExecuteCompletedSafe(_ => OpenVersion(GetDefaultVersionNumber(), version => Obtain(version, ObtainDocumentMode.OpenAsNewVersion)), ExceptionLogger);
            // Copying the link or the ID has no can-execute observable, so these two commands are
            // enabled whether online or not.
            GetLink = ReactiveCommand.Create()
                .OnExecuteCompletedSafe(_ => ndFileExplorerAdapter.CopyDocumentLinkToClipboard(Identifier, GetDefaultVersionNumber()), ExceptionLogger);
            CopyIdCommand = ReactiveCommand.Create()
                .OnExecuteCompletedSafe(_ => ndFileExplorerAdapter.CopyDocumentIdToClipboard(Identifier), ExceptionLogger);
            EmailLinkCommand = ReactiveCommand.Create(isOnline)
                .OnExecuteCompletedSafe(_ => EmailLink(), ExceptionLogger);
            EmailCopyCommand = ReactiveCommand.Create(isOnline)
                .OnExecuteCompletedSafe(_ => EmailCopy(), ExceptionLogger);
            ShowVersionInfoCommand = ReactiveCommand.Create(isOnline)
                .OnExecuteCompletedSafe(_ => ShowVersionInformationDialog(), ExceptionLogger);
            ShowVersionOptionsDialogCommand = ReactiveCommand.Create(isOnline)
                .OnExecuteCompletedSafe(_ => ShowVersionOptionsDialog(), ExceptionLogger);
        }

        /// <summary>Gets the version the actions take when none is chosen; null means the official one.</summary>
        protected virtual int? GetDefaultVersionNumber()
        {
            // Null sends every opening path straight to its action, skipping the confirmation in
            // OpenVersion, and makes e-mails use the official version.
            return null;
        }

        /// <summary>
        /// Asks, where the settings want it, whether a version that is not the official one is to be opened (or which), then opens it.
        /// </summary>
        protected virtual void OpenVersion(int? versionNumber, Action<int?> openAction, bool checkDocumentOrVersionIsDeleted = true)
        {
            // The confirmation helper is consulted only when a specific version is asked for.
            if (versionNumber == null)
            {
                openAction(null);
                return;
            }

            // The helper receives the warning setting and returns the version to open, which may
            // differ from the one asked for, or null. For example, a request for version 3 opens
            // whatever non-null number comes back, and nothing at all when null comes back.
            var confirmedVersion = documentActualityOfContentConfirmationHelper.ConfirmDocumentVersionForOpening(
                EnvelopeId, Name, versionNumber, VersionLabel, Extension, notificationsSettingsAdapter.WarnIfNotOfficialVersion, checkDocumentOrVersionIsDeleted);
            if (confirmedVersion != null)
            {
                openAction(confirmedVersion);
            }
        }

        /// <summary>Gets whether e-mails carry the official version rather than the entry's one.</summary>
        protected virtual bool UseOfficialVersionForEmails => false;

        protected virtual void IndicateObtainingProcessStart()
        {
            IsProgressBarVisible = true;
        }

        protected virtual void IndicateObtainingProcessFinish()
        {
            IsProgressBarVisible = false;
        }

        /// <summary>
        /// The progress bar is turned off only by the finished callback, so it stays visible until
        /// the adapter calls that callback. The start indication runs before the request is handed
        /// over.
        /// </summary>
        private void Obtain(int? version, ObtainDocumentMode mode, bool isPrintRequest = false)
        {
            IndicateObtainingProcessStart();
            echoingServiceAdapter.OpenDocument(new ObtainDocumentWorkerRequest
            {
                Id = EnvelopeId,
                Version = version,
                Mode = mode,
                IsPrintRequest = isPrintRequest,
                ObtainProcessInitializedPlace = ObtainProcessInitializedPlace.ActivityCenter,
                ObtainDocumentFinishedCallBacks = new List<Action> { IndicateObtainingProcessFinish }
            });
        }

        /// <summary>
        /// For example, with a default version of 5, this gives 5 when UseOfficialVersionForEmails
        /// is false, and null when it is true. The DLP check, the link and the attached copy all
        /// use this number, so they refer to the same version.
        /// </summary>
        private int? GetEmailVersionNumber() => UseOfficialVersionForEmails ? null : GetDefaultVersionNumber();

        private bool IsPermittedByDlp(DlpRules rule)
        {
            var checkResult = dlpRuleChecker.CheckRule(new EnvelopeIdDescription { StringRepresentation = EnvelopeId, VersionNumber = GetEmailVersionNumber() }, rule);
            // Only a successful check whose result has passed permits the action. Otherwise the
            // violation message is shown and the caller goes no further.
            if (checkResult.IsSuccessful && checkResult.Result.HasPassed)
            {
                return true;
            }

            DlpHelper.ShowViolationMessage(checkResult.Result, dialogFactory);
            return false;
        }

        private void EmailLink()
        {
            // When the official version is used, the label is left out, so it cannot name a
            // different version than the null version number.
            echoingServiceAdapter.CreateEmailWithDocumentsLinks(new List<DocumentLinkInfo>
            {
                new DocumentLinkInfo
                {
                    Id = EnvelopeId,
                    Identifier = Identifier,
                    Version = GetEmailVersionNumber(),
                    VersionLabel = UseOfficialVersionForEmails ? null : VersionLabel,
                    Name = Name,
                    Extension = Extension
                }
            });
        }

        private void EmailCopy()
        {
            // When the attach rule fails, nothing is obtained and no progress is shown.
            if (IsPermittedByDlp(DlpRules.AttachDocument))
            {
                Obtain(GetEmailVersionNumber(), ObtainDocumentMode.AttachToEmail);
            }
        }

        private void ShowVersionInformationDialog()
        {
            // The information dialog opens for the default version, so null shows the official
            // one.
            var model = viewModelFactory.CreateVersionInformationDialogViewModelExtendedForNotificationArea(EnvelopeId, GetDefaultVersionNumber());
            dialogFactory.ShowDialog<VersionInformationDialogExtended>(model);
        }

        private void ShowVersionOptionsDialog()
        {
            var model = viewModelFactory.CreateVersionsDetailDialogViewModelForNotificationArea(
                EnvelopeId, Identifier, Name, true, true, Resources.Open, documentTypeFilter, false);
            // The title is replaced after the model is created, so the dialog shows the
            // versions-and-attachments caption.
            model.VersionDetailsDialogTitle = Resources.VersionsAndAttachmentsCaption;

            // Nothing is opened unless the window returned true and the model's result is OK;
            // closing the dialog any other way ends here.
            if (dialogFactory.ShowDialog<VersionsDetailDialogWindow>(model) != true || model.Result != DialogResult.Ok)
            {
                return;
            }

            // Each checked version is obtained separately for editing, with no confirmation step.
            // A null list opens nothing.
            model.CheckedVersions?.ForEach(version => Obtain(version.VersionItem.Number, ObtainDocumentMode.Checkout));

            if (model.CheckedAttachments.NullCheck(attachments => attachments.Any(), false))
            {
                // The file model of the first version row in the dialog is the source for every
                // chosen attachment. First throws if the dialog holds no version rows.
                var versionInfo = model.ExistingVersions.Items.OfType<VersionItemViewModel>().First().FileItem.Model;
                // All attachments go to the adapter in one list, each as a read-only request that
                // carries no envelope ID or version of its own.
                echoingServiceAdapter.OpenReadOnlyAttachments(model.CheckedAttachments
                    .Select(attachment => new ObtainDocumentWorkerRequest
                    {
                        AttachmentInfo = new StorageItemAttacmentInfo(versionInfo, attachment.AttachmentItem),
                        Mode = ObtainDocumentMode.ReadOnlyAttachment,
                        ObtainProcessInitializedPlace = ObtainProcessInitializedPlace.ActivityCenter
                    })
                    .ToList());
            }
        }

        /// <summary>
        /// Set once in the constructor; the command handlers created in InitializeDocumentData send
        /// their exceptions here.
        /// </summary>
        protected IExceptionLogger ExceptionLogger { get; }

        public string Name
        {
            get => name;
            set => this.RaiseAndSetIfChanged(ref name, value);
        }

        public string Extension
        {
            get => extension;
            set => this.RaiseAndSetIfChanged(ref extension, value);
        }

        public string Identifier
        {
            get => identifier;
            set => this.RaiseAndSetIfChanged(ref identifier, value);
        }

        public int VersionNumber
        {
            get => versionNumber;
            set => this.RaiseAndSetIfChanged(ref versionNumber, value);
        }

        public string VersionLabel
        {
            get => versionLabel;
            set => this.RaiseAndSetIfChanged(ref versionLabel, value);
        }

        public bool IsEmailItem
        {
            get => isEmailItem;
            set => this.RaiseAndSetIfChanged(ref isEmailItem, value);
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set => this.RaiseAndSetIfChanged(ref isEnabled, value);
        }

        public int? ProgressValue
        {
            get => progressValue;
            set => this.RaiseAndSetIfChanged(ref progressValue, value);
        }

        /// <summary>
        /// Set true when an obtain starts and false from that obtain's finished callback, unless a
        /// subclass overrides the two indicate methods.
        /// </summary>
        public bool IsProgressBarVisible
        {
            get => isProgressBarVisible;
            set => this.RaiseAndSetIfChanged(ref isProgressBarVisible, value);
        }

        public DocumentNameViewModel DocumentNameViewModel
        {
            get => documentNameViewModel;
            set => this.RaiseAndSetIfChanged(ref documentNameViewModel, value);
        }

        /// <summary>
        /// This class never sets CheckIn, so the command stays null unless a subclass sets it.
        /// </summary>
        public virtual bool IsCheckInMenuVisible => false;

        public IReactiveCommand<object> CheckIn { get; protected set; }

        /// <summary>
        /// These commands are null until InitializeDocumentData has run.
        /// </summary>
        public IReactiveCommand<object> OpenForEditing { get; private set; }

        public IReactiveCommand<object> OpenAsReadOnly { get; private set; }

        public IReactiveCommand<object> Print { get; private set; }

        public IReactiveCommand<object> OpenAsNewVersionCommand { get; private set; }

        public IReactiveCommand<object> GetLink { get; private set; }

        public IReactiveCommand<object> CopyIdCommand { get; private set; }

        public IReactiveCommand<object> EmailLinkCommand { get; private set; }

        public IReactiveCommand<object> EmailCopyCommand { get; private set; }

        public IReactiveCommand<object> ShowVersionInfoCommand { get; private set; }

        public IReactiveCommand<object> ShowVersionOptionsDialogCommand { get; private set; }
    }
}
