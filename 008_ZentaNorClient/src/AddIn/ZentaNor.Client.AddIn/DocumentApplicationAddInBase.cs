/*
 * Connects the host application's open, save and send actions to the ZentaNor client. The
 * constructor subscribes three message handlers to the global event stream, so outside requests
 * reach the same paths as the application's own commands. Save picks one of four outcomes: the
 * application's own behaviour, cancel, the save dialog, or an in-place save through
 * Adapter.SaveContent. Both save routes build their model in CreateSaveModel and end in the
 * after-save command chain that CommandExecutorHelper runs. SaveActiveDocument sets the predefined
 * save options for exactly one Save call and clears them afterwards.
 */
using System.IO;
using System.Linq;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ObtainDocumentWorkerRequest = ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest;

namespace ZentaNor.Client.AddIn
{
    /// <summary>
    /// The add-in of a document application (Word, Excel, Visio, PowerPoint): opens documents from ZentaNor through the client
    /// and saves the application's documents to ZentaNor, in place or through the save dialog, after the DLP check. It also takes
    /// the open and save requests that outside callers send through the add-in's COM utilities.
    /// </summary>
    public abstract class DocumentApplicationAddInBase : OfficeAddInBase
    {
        private readonly IOfficeApplication officeApplication;
        private readonly CommandExecutorHelper commandExecutorHelper;
        /// <summary>
        /// Holds a getter that is set only while SaveActiveDocument runs. CreateSaveModel reads its
        /// options, so a message's file name and cabinet take precedence over the document's own
        /// values.
        /// </summary>
        private readonly IPredefinedSaveOptionsHelper predefinedSaveOptionsHelper;
        private readonly IDocumentSaveProcessesManager documentSaveProcessesManager;
        private readonly IFileNameValidator fileNameValidator;
        private readonly IAddInSettings addInSettings;

        protected DocumentApplicationAddInBase(
            IOfficeApplication officeApplication,
            IEchoingServiceAdapter adapter,
            IExceptionLogger exceptionLogger,
            IMessageProvider messageProvider,
            IDialogFactory dialogFactory,
            INotificationAdapter notificationAdapter,
            IOfflineModeManager offlineModeManager,
            IEventStream globalEvents,
            CommandExecutorHelper commandExecutorHelper,
            INdFileExplorerAdapter ndAdapter,
            IProcessesHelper processHelper,
            IInternetConnectionAdapter internetConnectionAdapter,
            IInjectionContainer injectionContainer,
            IPredefinedSaveOptionsHelper predefinedSaveOptionsHelper,
            ITaskFactoryHelper taskFactoryHelper,
            IEnvironmentHelper environmentHelper,
            ISplunkEventsPublisher splunkEventsPublisher,
            IDlpRuleChecker dlpRuleChecker,
            ViewModelFactory viewModelFactory,
            IPromptIfEmptyHelper promptIfEmptyHelper,
            IDocumentSaveProcessesManager documentSaveProcessesManager,
            IFileNameValidator fileNameValidator,
            IUnsavedChangesEventsHelper unsavedChangesEventsHelper,
            IPlatformConnectionStateProvider platformConnectionStateProvider,
            IAddInSettings addInSettings,
            IOfficeAppSettings officeAppSettings,
            ILocalFoldersAccessSettings localFoldersAccessSettings)
            : base(officeApplication, adapter, exceptionLogger, messageProvider, dialogFactory, notificationAdapter, offlineModeManager, globalEvents,
                   processHelper, internetConnectionAdapter, taskFactoryHelper, environmentHelper, splunkEventsPublisher, platformConnectionStateProvider)
        {
            this.officeApplication = officeApplication;
            this.commandExecutorHelper = commandExecutorHelper;
            this.predefinedSaveOptionsHelper = predefinedSaveOptionsHelper;
            this.documentSaveProcessesManager = documentSaveProcessesManager;
            this.fileNameValidator = fileNameValidator;
            this.addInSettings = addInSettings;
            // Resolves a fresh dialog view model on each call, and resolves InterceptKeys only
            // when it is registered.
            InjectionContainerWrapper = injectionContainer;
            ViewModelFactory = viewModelFactory;

            // The requests of the add-in's COM utilities (RenviDexAddInUtilitiesImpl) for outside callers.
            globalEvents.Of<OpenDocumentMessage>().SubscribeSafe(message => ShowOpenDialog(message.ShowBrowseLocal), exceptionLogger);
            globalEvents.Of<SaveDocumentMessage>().SubscribeSafe(SaveActiveDocument, exceptionLogger);
            globalEvents.Of<OpenDocumentSilentMessage>().SubscribeSafe(OpenDocument, exceptionLogger);
        }

        /// <summary>
        /// The flag that Save tests against the force-open-save setting; each concrete add-in
        /// supplies its own value.
        /// </summary>
        protected abstract AddInApplicationType AddInApplicationType { get; }

        public IInjectionContainer InjectionContainerWrapper { get; }

        public ViewModelFactory ViewModelFactory { get; }

        protected override void Startup()
        {
            base.Startup();
            // The hook is optional and is set only after the base start-up has finished; it
            // receives the Office version.
            if (InjectionContainerWrapper.IsTypeRegistered<InterceptKeys>())
            {
                InjectionContainerWrapper.Resolve<InterceptKeys>().SetHook(officeApplication.OfficeVersion);
            }
        }

        protected override void Shutdown()
        {
            // Released before the base shutdown, in the reverse order of Startup.
            if (InjectionContainerWrapper.IsTypeRegistered<InterceptKeys>())
            {
                InjectionContainerWrapper.Resolve<InterceptKeys>().ReleaseHook();
            }

            base.Shutdown();
        }

        /// <summary>
        /// Shows the open dialog and has the client open the chosen documents. Answers false when the user asks for the
        /// application's own open dialog instead.
        /// </summary>
        public bool ShowOpenDialog(bool showBrowseLocal = true)
        {
            // With integration disabled the method answers false, so the caller falls back to the
            // application's own open dialog.
            if (PlatformConnectionStateProvider.IsIntegrationDisabled())
            {
                return false;
            }

            using (var viewModel = InjectionContainerWrapper.Resolve<OpenDialogViewModel>())
            {
                viewModel.Initialize(officeApplication.SupportedFileTypesForOpen, showBrowseLocal: showBrowseLocal);
                // A cancelled or closed dialog still answers true, so the caller does not show a
                // second, local dialog.
                if (DialogFactory.ShowDialog<OpenDialogWindow>(viewModel) != true)
                {
                    return true;
                }

                if (viewModel.Model.Result == DialogResult.OpenLocalFileDialog)
                {
                    return false;
                }

                // HandleOpenDialogResult builds its request list with ToList inside the using
                // block, so the selected items are read before the view model is disposed.
                HandleOpenDialogResult(viewModel);
                return true;
            }
        }

        /// <summary>Has the client open the documents chosen in an open dialog.</summary>
        protected void HandleOpenDialogResult(OpenDialogViewModel viewModel)
            => Adapter.OpenDocuments(viewModel.Model.SelectedItems
                .Select(item => new ObtainDocumentWorkerRequest
                {
                    Id = item.StorageItem.Id,
                    Version = item.VersionNumber,
                    Extension = item.StorageItem.Extension,
                    Mode = viewModel.Model.Result == DialogResult.ReadOnly ? ObtainDocumentMode.OpenReadOnly : ObtainDocumentMode.Normal,
                    ObtainProcessInitializedPlace = ObtainProcessInitializedPlace.OpenDialog
                })
                .ToList());

        /// <summary>
        /// Saves a document to ZentaNor: a ZentaNor document with changes in place, after the DLP check; a new document, a save-as
        /// or a read-only document through the save dialog. A document that is not ZentaNor's is left to the application unless
        /// the user saves it as, or the application's open and save are forced to ZentaNor.
        /// </summary>
        public virtual SaveDialogResult Save(IOfficeDocument document, bool isSaveAs, DocumentTypeFilterItem saveFormat = null)
        {
            // With integration disabled, Save hands the save back to the application.
            if (PlatformConnectionStateProvider.IsIntegrationDisabled())
            {
                return SaveDialogResult.UseStandardBehavior;
            }

            // A null echo info is what this method treats as a document that is not ZentaNor's;
            // the lookup uses the local file name.
            var documentEchoInfo = Adapter.GetDocumentEchoInfo(document.FileName);
            // HasFlag lets one setting force several applications at once. A plain save of an
            // unknown document goes to ZentaNor only when this add-in's flag is set.
            if (!isSaveAs && documentEchoInfo == null && !addInSettings.GetForceOpenSaveToZentaNor().HasFlag(AddInApplicationType))
            {
                return SaveDialogResult.UseStandardBehavior;
            }

            // This check runs before both save routes; when it fails, the save is cancelled
            // without any dialog.
            if (!documentSaveProcessesManager.CheckDocumentContentCanBeSaved(document.FileName))
            {
                return SaveDialogResult.Canceled;
            }

            // The dialog opens for a save-as, an unknown document (which reaches this line only
            // when saving is forced), a new document or a read-only one. A known, existing,
            // writable document saved plainly skips the dialog.
            if (isSaveAs || documentEchoInfo == null || document.IsNew || document.IsReadOnly)
            {
                return ShowSaveDialog(documentEchoInfo, document, saveFormat);
            }

            // Here the echo info is set and the document is neither new nor read-only, so
            // CreateSaveModel marks the save as a new version.
            var saveModel = CreateSaveModel(documentEchoInfo, document, saveFormat);
            return ExecuteAfterSaveCommands(Adapter.SaveContent(saveModel).ToResultOrException());
        }

        /// <summary>
        /// Sends the active document as an e-mail attachment: the client attaches a copy of its file to a new e-mail, named as
        /// the ZentaNor document. Answers whether the add-in did (not for a document that is not ZentaNor's).
        /// </summary>
        public virtual bool SendCurrentDocumentAsAttachment()
        {
            var document = officeApplication.GetActiveDocument();
            // The lookup is skipped when there is no active document.
            var documentEchoInfo = document == null ? null : Adapter.GetDocumentEchoInfo(document.FileName);
            // GetRandomFileName yields a name such as "k3j2x1qz.abc", and ChangeExtension swaps
            // its extension for the document's. For example, "Report.docx" becomes
            // "<temp>\k3j2x1qz.docx".
            var copyPath = Path.ChangeExtension(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), Path.GetExtension(document?.FileName));
            // The null check comes first and short-circuits, so Copy never runs on a missing or
            // unknown document; a failed copy also answers false.
            if (documentEchoInfo == null || !document.Copy(copyPath))
            {
                return false;
            }

            // The e-mail receives the temporary copy, not the document's open file.
            Adapter.CreateEmailWithDownloadedDocument(copyPath, documentEchoInfo);
            return true;
        }

        protected virtual SaveDialogViewModel PrepareSaveViewModel(DocumentEchoInfo documentEchoInfo, IOfficeDocument document, SaveModelObserver saveModelObserver = null, DocumentTypeFilterItem saveFormat = null)
        {
            var viewModel = InjectionContainerWrapper.Resolve<SaveDialogViewModel>();
            // A passed observer replaces the model entirely. Otherwise a new one is built with the
            // application's save file types.
            viewModel.Model = saveModelObserver ?? new SaveModelObserver(fileNameValidator, CreateSaveModel(documentEchoInfo, document, saveFormat), null)
            {
                SupportedFileTypes = officeApplication.SupportedFileTypesForSave
            };
            // This flag is set only when the document has no echo info.
            viewModel.CleanVersionDataOnFirstMetaDataLoading = documentEchoInfo == null;
            return viewModel;
        }

        /// <summary>Shows the application's own save-as dialog for the document; answers whether the document was saved through it.</summary>
        protected virtual bool OpenStandardSaveDialog(IOfficeDocument document)
            => document.OpenStandardSaveDialog();

        /// <summary>
        /// The base class answers false for every file name; subclasses may override it.
        /// </summary>
        protected virtual bool IsSupportedStampingExtension(string fileName)
            => false;

        private SaveDialogResult ShowSaveDialog(DocumentEchoInfo documentEchoInfo, IOfficeDocument document, DocumentTypeFilterItem saveFormat)
        {
            var viewModel = PrepareSaveViewModel(documentEchoInfo, document, saveFormat: saveFormat);
            if (DialogFactory.ShowDialog<SaveDialogWindow>(viewModel) != true)
            {
                return SaveDialogResult.Canceled;
            }

            // A confirmed dialog with no result hands over to the application's save-as dialog.
            // The outcome is Saved only if that dialog reports a save.
            if (viewModel.Model.Result == null)
            {
                return OpenStandardSaveDialog(document) ? SaveDialogResult.Saved : SaveDialogResult.Canceled;
            }

            return ExecuteAfterSaveCommands(viewModel.Model.Result);
        }

        /// <summary>
        /// A null command chain counts as Canceled. Otherwise the executor mapped to the command's
        /// type runs the chain, and only a true result counts as Saved.
        /// </summary>
        private SaveDialogResult ExecuteAfterSaveCommands(Common.Contracts.AfterSaveCommands.Model.BaseAfterSaveCommand commands)
            => commands != null && commandExecutorHelper.GetExecutor(commands).Execute() ? SaveDialogResult.Saved : SaveDialogResult.Canceled;

        private SaveModel CreateSaveModel(DocumentEchoInfo documentEchoInfo, IOfficeDocument document, DocumentTypeFilterItem saveFormat)
        {
            // These options are null unless SaveActiveDocument has set a getter.
            var predefinedOptions = predefinedSaveOptionsHelper.GetSaveOptions();
            // When no format is given, the application's default format is used; the last argument
            // records whether a format was asked for explicitly.
            var saveModel = NdDialogConfigurationHelper.CreateSaveModel(document.FileName, officeApplication.SupportedFileTypesForSave, saveFormat ?? officeApplication.DefaultSaveFormat, saveFormat != null);
            saveModel.DocumentEchoInfo = documentEchoInfo;
            // The name comes from the predefined options first, then from the ZentaNor file name,
            // then from the local file name, always without extension. For example, with no
            // options and echo name "Budget.xlsx", the result is "Budget".
            saveModel.FileName = predefinedOptions?.FileName ?? Path.GetFileNameWithoutExtension(documentEchoInfo?.NdDocumentEchoInfo.FileName ?? document.FileName);
            saveModel.ParentCabinetId = predefinedOptions?.Cabinet;
            saveModel.VersionDescription = string.Empty;
            saveModel.IsNew = document.IsNew;
            saveModel.IsReadOnly = document.IsReadOnly;
            // IsNewVersion is true only for a known document that is neither new nor read-only;
            // any other document is saved as a new ZentaNor document.
            saveModel.IsNewVersion = documentEchoInfo != null && !document.IsNew && !document.IsReadOnly;
            // Every save made through this model is marked official, with an empty version
            // description.
            saveModel.IsOfficialVersion = true;
            saveModel.CompareDocumentsData = document.CompareDocumentsData;
            return saveModel;
        }

        private void SaveActiveDocument(SaveDocumentMessage message)
        {
            var document = officeApplication.GetActiveDocument();
            // With no active document, the message is dropped.
            if (document == null)
            {
                return;
            }

            // The getter is set before Save, so CreateSaveModel picks up the message's identifier,
            // cabinet, name and attributes.
            predefinedSaveOptionsHelper.SetGetter(() => new NdDocumentInfo
            {
                Identifier = message.DocumentId,
                Cabinet = message.Cabinet,
                FileName = message.FileName,
                ProfileAttributes = message.Attributes
            });
            try
            {
                // ForceShowSaveAsDialog takes the place of isSaveAs; the save result is not passed
                // back to the sender.
                Save(document, message.ForceShowSaveAsDialog);
            }
            finally
            {
                // The getter is cleared in finally, even when Save throws, so a later user save
                // does not inherit this message's options.
                predefinedSaveOptionsHelper.SetGetter(null);
            }
        }

        private void OpenDocument(OpenDocumentSilentMessage message)
        {
            // A message without a document id opens nothing.
            if (message.HasDocumentId)
            {
                // Unlike the open dialog's requests, this one sets no extension and always opens
                // in Normal mode.
                Adapter.OpenDocument(new ObtainDocumentWorkerRequest
                {
                    Id = message.DocumentId,
                    Version = message.DocumentVersion,
                    Mode = ObtainDocumentMode.Normal,
                    ObtainProcessInitializedPlace = ObtainProcessInitializedPlace.AddinExtensibility
                });
            }
        }
    }
}
