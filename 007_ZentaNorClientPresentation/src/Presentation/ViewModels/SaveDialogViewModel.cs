/*
 * Backs a save dialog in which the user picks a repository location or an existing document, edits
 * profile attributes and version options, and then saves. Selecting an item in the browser list
 * runs loadMetadata, which calls RunLoadingProcess; that runs LoadingMetadata off the UI thread
 * and then ProcessMetadata. Toggling IsNewVersion reloads document metadata through GetMetadata,
 * and the dialog's own Save and Open commands are rebuilt on every Initialize. OnSave leads
 * through the base class to ValidateBeforeSave, which runs DLP checks, overwrite confirmation and
 * attribute validation. The SaveSelected command runs OnSaveSelected on a task and hands its tuple
 * to SaveCompleted, which sets the result, closes the dialog or writes a local backup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ReactiveUI;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Extensions;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.Extensions;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Rest.Contracts;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Exceptions;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ZentaNor.Rest.Contracts.Models.V2;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using OverwriteConfirmationResult = ZentaNor.Client.Common.Contracts.Enums.OverwriteConfirmationResult;
using DocumentInfo = ZentaNor.Client.Common.Contracts.Models.DocumentInfo;
using ProfileAttribute = ZentaNor.Client.Common.Contracts.Models.ProfileAttribute;
using StorageItemType = ZentaNor.Client.Common.Contracts.Models.StorageItemType;
using SavingProcessState = ZentaNor.Client.Common.Contracts.Models.SavingProcessState;
using NdDirectoryMetadata = ZentaNor.Client.Common.Contracts.Models.NdDirectoryMetadata;
using DocumentTypeFilterItem = ZentaNor.Client.Common.Contracts.Models.DocumentTypeFilterItem;
using CabinetInfo = ZentaNor.Client.Common.Contracts.Models.CabinetInfo;
using StorageItemInfo = ZentaNor.Client.Common.Contracts.Models.StorageItemInfo;
using CabinetMetadata = ZentaNor.Client.Common.Contracts.Models.CabinetMetadata;
using SaveModel = ZentaNor.Client.Common.Contracts.Models.SaveModel;
using NotifyStatusModel = ZentaNor.Client.Common.Contracts.Models.NotifyStatusModel;
using NotificationStatus = ZentaNor.Client.Common.Contracts.Models.NotificationStatus;
using LocationNavigationSettings = ZentaNor.Client.Common.Contracts.Enums.LocationNavigationSettings;
using DialogVisualParameters = ZentaNor.Client.Common.Contracts.Models.DialogVisualParameters;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class SaveDialogViewModel : SaveDialogViewModelBase<SaveModelObserver, SaveModel>
    {
        #region Private Fields

        /// <summary>
        /// Label offered for the next full version. ProcessMetadata overwrites it from the selected
        /// document's latest version label, so this starting value only shows before any document
        /// has been loaded.
        /// </summary>
        private string newFullVersionLabel = "5";

        /// <summary>
        /// Label offered for the next sub-version. ProcessMetadata overwrites it in the same way as
        /// the full-version label.
        /// </summary>
        private string newSubVersionLabel = "4.4";

        private readonly IEchoingServiceAdapter adapter;

        private readonly ICabinetManagementAdapter cabinetManagementAdapter;

        private readonly RepositoryBrowserViewModel browserViewModel;

        private readonly IDialogFactory dialogFactory;

        private readonly IExceptionLogger exceptionLogger;

        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;

        private readonly ViewModelFactory viewModelFactory;

        private readonly IInternetConnectionAdapter internetConnectionAdapter;

        private readonly ISplunkEventsPublisher splunkEventsPublisher;

        private readonly INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter;

        private readonly IDlpRuleChecker dlpRuleChecker;

        private readonly IEnvironmentHelper environmentHelper;
        /// <summary>
        /// Command whose parameter is a document id, or null to load only the populated location's
        /// metadata. Every execution goes to RunLoadingProcess.
        /// </summary>
        private readonly ReactiveCommand<object> loadMetadata;
        private readonly IMessageProvider messageProvider;

        /// <summary>
        /// Set by RefreshCabinetData when cabinet info exists and the attribute list is non-empty.
        /// The IsNewVersion pipeline and ValidateBeforeSave also set it to true before they start a
        /// load. It feeds ShowProfileAttributes and AreProfileAttributesEditable.
        /// </summary>
        private bool hasProfileAttr;

        /// <summary>
        /// True when the last loaded location had cabinet info; it is one of the conditions for
        /// ShowSecurityTemplates.
        /// </summary>
        private bool hasCabinetInfo;

        private bool isFileNameFocused;

        private bool isNewVersionEnabled;

        private bool saveAsNewVersionRequired;

        private bool isDocumentAttrsLoading;

        /// <summary>
        /// Set by OnViewUnloaded and cleared by OnViewLoaded. While it is set, attributes are not
        /// enabled or disabled, do-not-copy values are not cleared and the IsNewVersion pipeline
        /// starts no reload.
        /// </summary>
        private bool isViewUnloaded;

        /// <summary>
        /// Id of the document for which an overwrite answer was last collected in
        /// ValidateBeforeSave. The question is skipped while the same document stays selected, and
        /// OnSave drops the stored answer when another document is chosen. Initialize resets it to
        /// an empty string.
        /// </summary>
        private string savingFileId;

        /// <summary>
        /// Navigation node for the document being saved. It exists only when the model carries
        /// DocumentEchoInfo, and OnViewLoaded inserts it at the top of the tree.
        /// </summary>
        private CurrentDocumentItemViewModel currentDocumentItemViewModel;

        /// <summary>
        /// Navigation node for compare-documents data. It exists only when the model carries
        /// CompareDocumentsData.
        /// </summary>
        private CompareDocumentsItemViewModel compareDocumentsItemViewModel;

        /// <summary>
        /// Holds the subscriptions made by one Initialize call. The next Initialize disposes it
        /// first, so calling Initialize repeatedly does not stack handlers.
        /// </summary>
        private CompositeDisposable modelInitializeSubscriptionsDisposable;

        /// <summary>
        /// UserError handler registered while SaveSelected executes; it is disposed as soon as
        /// execution ends.
        /// </summary>
        private IDisposable saveSelectedUserErrorHandler;

        /// <summary>
        /// Selection subscription made by CreateCurrentDocumentSubscription. It is replaced on
        /// every call and disposed on Initialize.
        /// </summary>
        private IDisposable currentDocumentLocationSubscription;

        private GridLength groupedAttributesPanelSplitterPosition;

        private bool isVersionNameFocused;

        private bool isVersionDescriptionFocused;

        /// <summary>
        /// Becomes true once the navigation tree has reported loading activity. After that, any
        /// change of the populated directory turns off validation after path processing.
        /// </summary>
        private bool isNavigationTreeLoaded;

        private bool isSubversioningEnabled;

        /// <summary>
        /// One-shot flag that OnFileNameChanged reads and resets. When it is set, the next
        /// file-name change is treated as coming from the files list rather than from typing.
        /// </summary>
        private bool isFileNameUpdatedFromFilesList;

        private ObservableAsPropertyHelper<bool> isSaveAsTypeEnabled;

        /// <summary>
        /// Marks a clearing of do-not-copy attributes that was requested while document attributes
        /// were still loading. The clearing is carried out when the load finishes.
        /// </summary>
        private bool clearDoNotCopyAttributesWhenLoaded;

        /// <summary>
        /// Attribute id mapped to its value, taken from the document metadata in GetMetadata.
        /// CheckDlpMoveRule compares the workspace attributes against it.
        /// </summary>
        private IDictionary<int, string> selectedDocumentOriginalAttributes;

        private bool enableTemplatesSection;

        /// <summary>
        /// Attribute view models that were enabled when new-version mode switched them off. They
        /// are re-enabled and the list is emptied once new-version mode ends or attributes are
        /// forced visible.
        /// </summary>
        private List<ProfileAttributeViewModel> profileAttributesToEnableOnIsNewVersionUnchecked;

        private DocumentLocationsSectionViewModel documentLocations;

        private string saveButtonTooltip;
        private bool showSaveButtonTooltip;

        #endregion

        #region Public Properties

        /// <summary>
        /// When true, ProcessMetadata clears the sub-version flag and the version name and
        /// description for a loaded document. ProcessMetadata sets it back to true afterwards, so
        /// callers can skip the cleanup for only one load. It also gates the
        /// SaveAsNewVersionRequired to IsSubVersion subscription in Initialize.
        /// </summary>
        public bool CleanVersionDataOnFirstMetaDataLoading { get; set; } = true;

        #endregion

        #region Construcor

        /// <summary>
        /// Wires the browser's list and tree to this dialog, builds the loading and saving
        /// pipelines, and loads the stored visual layout. Model-dependent commands are not built
        /// here; Initialize creates them.
        /// </summary>
        public SaveDialogViewModel(
            ViewModelFactory viewModelFactory,
            IExceptionLogger exceptionLogger,
            IMessageProvider messageProvider,
            IDialogFactory dialogFactory,
            RepositoryBrowserViewModel browserViewModel,
            IEchoingServiceAdapter adapter,
            ICabinetManagementAdapter cabinetManagementAdapter,
            INdFileExplorerAdapter ndFileExplorerAdapter,
            IInternetConnectionAdapter internetConnectionAdapter,
            INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter,
            ISplunkEventsPublisher splunkEventsPublisher,
            IDlpRuleChecker dlpRuleChecker,
            ProfileTemplatesViewModel profileTemplatesViewModel,
            SecurityTemplatesViewModel securityTemplatesViewModel,
            IPromptIfEmptyHelper promptIfEmptyHelper,
            IEnvironmentHelper environmentHelper,
            ISaveAsDialogVisualSettings saveAsDialogVisualSettings)
            : base(
                cabinetManagementAdapter,
                exceptionLogger,
                viewModelFactory,
                browserViewModel.NavigationTreeViewModel,
                adapter,
                messageProvider,
                ndFileExplorerAdapter,
                ndProfileAttributesGroupAdapter,
                profileTemplatesViewModel,
                securityTemplatesViewModel,
                promptIfEmptyHelper,
                saveAsDialogVisualSettings)
        {
            this.exceptionLogger = exceptionLogger;
            this.messageProvider = messageProvider;
            this.dialogFactory = dialogFactory;
            this.browserViewModel = browserViewModel;
            this.adapter = adapter;
            this.cabinetManagementAdapter = cabinetManagementAdapter;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.viewModelFactory = viewModelFactory;
            this.internetConnectionAdapter = internetConnectionAdapter;
            this.splunkEventsPublisher = splunkEventsPublisher;
            this.dlpRuleChecker = dlpRuleChecker;
            this.environmentHelper = environmentHelper;
            this.ndProfileAttributesGroupAdapter = ndProfileAttributesGroupAdapter;
            profileAttributesToEnableOnIsNewVersionUnchecked = new List<ProfileAttributeViewModel>();

            hasProfileAttr = false;
            saveAsNewVersionRequired = false;

            // The details panel stays embedded, with no expand button, inside the dialog.
            browserViewModel.DetailsPanelViewModel.IsExpandPanelButtonVisible = false;
            // Activating a directory in the list navigates the tree into it; items of any other
            // kind are ignored.
            browserViewModel.NdItemsListViewModel.OnDirectorySelected = ReactiveCommandHelper.CreateSyncCommand(item =>
            {
                if (item is DirectoryContentItemViewModel directory) BrowserViewModel.NavigationTreeViewModel.SelectPopulatedDirectoryChildItem(directory.Model.Id);
            });

            // Processing documents from the list, for example by activating a file, runs the same
            // SaveCommand as the Save button.
            browserViewModel.NdItemsListViewModel.ProcessDocuments = ReactiveCommandHelper.CreateSyncCommand(_ => SaveCommand.Execute(null));

            // Each non-null content list of the newly shown directory goes to
            // OnSelectedDirectoryContentChanged.
            browserViewModel.ObservableForProperty(viewModel => viewModel.NdItemsListViewModel.DirectoryContent)
                .Where(change => change.Value != null)
                .SubscribeUISafe(change =>
                {
                    OnSelectedDirectoryContentChanged(change.Value);
                },
                    exceptionLogger);

            loadMetadata = ReactiveCommand.Create();
            // The command parameter is cast to string, so it must be a document id or null.
            loadMetadata.SubscribeSafe(x => RunLoadingProcess((string)x), exceptionLogger);

            // Maps the list selection to a document id. The result is null when nothing is
            // selected or when the selected item is a container, so only non-container items
            // produce an id.
            var selectedDirectoryMetadataId = browserViewModel
                .ObservableForProperty(viewModel => viewModel.NdItemsListViewModel.SelectedItem)
                .Select(change => change.Value.NullCheck(model => !model.IsContainer ? model.Model.Id : null));

            // Selecting a document loads its metadata.
            selectedDirectoryMetadataId
                .Where(id => !string.IsNullOrEmpty(id))
                .InvokeCommand(loadMetadata);

            // Selecting nothing, or a container, means a new document. On the current-document
            // node this clears new-version mode and resets the security access source to the
            // previously selected item. Elsewhere it clears the selected item model, which
            // triggers the handlers on SelectedItemModel.
            selectedDirectoryMetadataId.Where(string.IsNullOrEmpty)
                .SubscribeUISafe(_ =>
                {
                    if (IsCurrentDocumentSelected)
                    {
                        OnSelectedItemModelChanged(null);
                        SecurityTemplatesViewModel.UpdateInitialAccessSource(new StorageItemInfo
                        {
                            Id = Model.SelectedItemModel?.Id,
                            ItemType = StorageItemType.Document
                        });
                    }
                    else Model.SelectedItemModel = null;
                },
                exceptionLogger);

            // ActiveRepositoryBrowserItem is computed from the list selection, so its change has
            // to be raised by hand.
            browserViewModel
                .ObservableForProperty(viewModel => viewModel.NdItemsListViewModel.SelectedItem)
                .SubscribeUISafe(
                    item =>
                    {
                        this.RaisePropertyChanged(vm => vm.ActiveRepositoryBrowserItem);
                    },
                    exceptionLogger);

            // Versions and list items allow single selection only, because the save targets at
            // most one document.
            var versionsSection = BrowserViewModel.DetailsPanelViewModel.Sections.OfType<VersionsSectionViewModel>().FirstOrDefault();
            if (versionsSection != null) versionsSection.IsMultiSelectionEnabled = false;
            browserViewModel.NdItemsListViewModel.EnableMultiSelect = false;

            // The command parameter is this view model. OnSaveSelected runs on a thread-pool task
            // so the blocking adapter.Save call stays off the UI thread, and its tuple is passed
            // to SaveCompleted.
            var saveSelectedCommand = ReactiveCommand
                .CreateAsyncTask<Tuple<SaveDialogViewModel, OperationResult<BaseAfterSaveCommand>, Exception>>(
                    saveDialogViewModel => Task.Run(() => OnSaveSelected((SaveDialogViewModel)saveDialogViewModel)));
            saveSelectedCommand.SubscribeSafe(SaveCompleted,
                exceptionLogger);

            saveSelectedCommand
                .IsExecuting
                .SubscribeSafe(isExecuting =>
                {
                    // While the save runs, every UserError is answered with CancelOperation, so no
                    // recovery prompt opens during the background call. The handler is removed
                    // when execution stops.
                    if (isExecuting)
                    {
                        DialogSavingProcessState = SavingProcessState.InProgress;
                        saveSelectedUserErrorHandler = UserError.RegisterHandler(_ => Observable.Return(RecoveryOptionResult.CancelOperation));
                    }
                    else
                    {
                        saveSelectedUserErrorHandler.NullCheck(d => d.Dispose());
                    }
                },
                    exceptionLogger);

            // A thrown exception is logged and then passed to SaveCompleted as the third tuple
            // item. That path writes a local backup and reports the failure instead of leaving the
            // dialog stuck.
            saveSelectedCommand.ThrownExceptions
                .SubscribeSafe(
                    ex =>
                    {
                        exceptionLogger.Log(ex);
                        SaveCompleted(Tuple.Create(this, OperationResult.Successful<BaseAfterSaveCommand>(), ex));
                    }, exceptionLogger);

            SaveSelected = saveSelectedCommand;

            // The command argument has to be the view's CancelEventArgs.
            ViewClosingCommand = ReactiveCommandHelper.CreateSyncCommand(arg => OnViewClosing((CancelEventArgs)arg));

            // Profile templates are shown exactly when the profile attributes are editable.
            this.WhenAnyValue(vm => vm.AreProfileAttributesEditable)
                .SubscribeUISafe(
                    _ => ProfileTemplatesViewModel.ShowProfileTemplates = AreProfileAttributesEditable,
                    exceptionLogger).DisposeWith(this);
            // Pairs IsNewVersion with the selected non-container item's id. Switching new-version
            // mode off while a document is selected and the view is loaded starts a background
            // reload of that document's metadata. Any other case resets the loading flags and
            // emits null. Switch discards a pending load when the mode flips again before it
            // finishes.
            this.WhenAnyValue(vm => vm.Model.IsNewVersion)
                .Select(isNewVersion => Tuple.Create(isNewVersion, ActiveRepositoryBrowserItem?.IsContainer == true ? null : ActiveRepositoryBrowserItem?.Model.Id))
                .Select(predicate =>
                {
                    // The reload is needed because in new-version mode attributes are disabled and
                    // reset to initial values; saving over or beside the document needs its full
                    // metadata again.
                    if (!predicate.Item1 && predicate.Item2 != null && !isViewUnloaded)
                    {
                        IsDocumentAttrsLoading = true;
                        hasProfileAttr = true;
                        // GetMetadata, template loading and SetMetadata all block, so they run
                        // inside Observable.Start. The selected item model is set once the data is
                        // ready.
                        return Observable.Start(() =>
                            {
                                var loadLocationMetadataResult = GetMetadata(predicate.Item2);

                                LoadTemplates(loadLocationMetadataResult.LocationCabinetInfo?.Id, loadLocationMetadataResult.DocumentInfo,
                                    cabinetManagementAdapter.GetProfileTemplates(loadLocationMetadataResult.LocationCabinetInfo?.Id).ToResult<List<NdProfileTemplate>>());

                                SetMetadata(loadLocationMetadataResult, BrowserViewModel.NavigationTreeViewModel.SuggestedLocationsLoadingData);
                                Model.SelectedItemModel = loadLocationMetadataResult.DocumentInfo;

                                return loadLocationMetadataResult;
                            });
                    }

                    // No reload in this case, so any deferred do-not-copy clearing is dropped and
                    // both loading indicators are cleared.
                    clearDoNotCopyAttributesWhenLoaded = false;
                    IsDocumentAttrsLoading = false;
                    AreProfileAttributesLoading = false;
                    return Observable.Return<LoadLocationMetadataResult>(null);
                })
                .Switch()
                .SubscribeSafe(
                    result =>
                    {
                        // A non-null result comes from a finished reload. It rebuilds the cabinet
                        // flags and attribute view models and hides errors from the previous
                        // state.
                        if (result != null)
                        {
                            try
                            {
                                if (result != null)
                                {
                                    RefreshCabinetData(result?.LocationCabinetInfo, result?.LocationProfile);
                                    InitializeProfileAttributes(result?.LocationCabinetInfo, result?.LocationProfile, result?.DocumentInfo, result?.AllowClosedAttributes ?? false);
                                    DisplayErrors = false;
                                }
                            }
                            finally
                            {
                                // Runs even if rebuilding fails: it ends the loading state,
                                // applies a do-not-copy clearing requested during the load,
                                // refreshes visibility and runs validation after path processing
                                // if requested.
                                IsDocumentAttrsLoading = false;
                                if (clearDoNotCopyAttributesWhenLoaded) ClearDoNotCopyAttributes();
                                RefreshShowProfileAttributesAndSecurityTemplates();
                                TryValidateAfterLoading();

                                // When the user changed the file name away from the document's
                                // name while the load ran, the change is replayed so its
                                // deselection and clearing rules still apply.
                                if (!Model.FileName.Equals(Model.SaveDtoModel.OriginalDocumentName))
                                {
                                    OnFileNameChanged(Model.FileName);
                                }
                            }
                        }
                        else if (hasProfileAttr)
                        {
                            foreach (var profileAttributeViewModel in ProfileAttributes)
                            {
                                profileAttributeViewModel.Model.ValidateByClosedRule = !IsNewVersion;
                            }
                        }
                    },
                    exceptionLogger).DisposeWith(this);

            // Any activity of the tree's load command while a model exists marks the tree as
            // loaded. It is never cleared here; OnViewUnloaded clears it.
            BrowserViewModel.NavigationTreeViewModel.LoadFinished.IsExecuting
                .Where(_ => Model != null)
                .SubscribeUISafe(_ => isNavigationTreeLoaded = true, exceptionLogger)
                .DisposeWith(this);

            // After the initial tree load, moving to any other directory switches off the model's
            // validate-after-path request, so only the first arrival at the requested path
            // auto-validates.
            this.WhenAnyValue(vm => vm.BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory)
                .Where(isUnchecked => isNavigationTreeLoaded)
                .SubscribeUISafe(_ => Model.PerformValidationAfterPathProcessing = false, exceptionLogger);

            // Clearing the selected document makes the selected directory the source of initial
            // access for security templates.
            this.WhenAnyValue(vm => vm.Model.SelectedItemModel)
                .Where(value => value == null)
                .SubscribeUISafe(_ => SecurityTemplatesViewModel.UpdateInitialAccessSource(Model.SelectedDirectoryModel), exceptionLogger)
                .DisposeWith(this);

            // The document-locations section is bound to the same browser so it follows the list
            // selection.
            DocumentLocations = viewModelFactory.CreateDocumentLocationsSectionViewModel();
            DocumentLocations.InitializeAction(browserViewModel);

            // The stored dialog layout is applied once at construction; OnViewUnloaded saves it
            // back.
            InitializeVisualParameters();
        }

        /// <summary>
        /// Validates and focuses the first error only when the model requested validation after
        /// path processing and the selected directory is the last element of CustomNavigationPath.
        /// For example, with path [A, B, C] and directory C selected it validates; with B selected
        /// it does nothing.
        /// </summary>
        private void TryValidateAfterLoading()
        {
            if (Model.PerformValidationAfterPathProcessing && Model.SelectedDirectoryModel != null && string.Equals(Model.CustomNavigationPath?.LastOrDefault(), Model.SelectedDirectoryModel.Id))
            {
                var validationResults = Validate();

                if (!validationResults.IsValid)
                {
                    DisplayErrors = true;
                    FocusFirstInvalidField(validationResults);
                }
            }
        }

        /// <summary>
        /// Builds attribute view models from the raw list and registers them with the base class. A
        /// null list clears the current attributes instead.
        /// </summary>
        private void InitializeProfileAttributes(CabinetInfo cabinetInfo, List<ProfileAttribute> profileAttributes, DocumentInfo documentInfo, bool allowClosedAttributes = false)
        {
            // The raw list is stored on the model before the null check, so a null list also
            // clears the model's attributes.
            Model.ProfileAttributes = profileAttributes;

            if (profileAttributes != null)
            {
                foreach (var item in profileAttributes)
                {
                    // Closed-value validation applies only when saving as a new document, not as a
                    // new version.
                    item.ValidateByClosedRule = !IsNewVersion;
                }

                // Each view model is built with the same fixed flags; only the permission to file
                // to closed values varies between loads.
                var profileAttributeViewModels = profileAttributes.ConvertAll(attribute => viewModelFactory.CreateProfileAttributeViewModel(attribute, false, true, true, allowClosedAttributes));
                ProfileAttributesHelper.ResolveLinkedAttributes(profileAttributeViewModels);

                // Groups are fetched only when the grouped panel is shown and the list is
                // non-empty; otherwise the list is built ungrouped.
                var attributesReactiveList = new ProfileAttributesReactiveList(profileAttributeViewModels,
                    ShowGroupedAttributesPanel &&
                    profileAttributes != null && profileAttributes.Any()
                        ? ndProfileAttributesGroupAdapter.GetGroups(cabinetInfo.Id, profileAttributes.Select(i => i.Id).ToList())
                        : null);

                // Admin permission defaults to true when there is no document. The final argument
                // is true when the target is a new document, meaning no document or one without an
                // id.
                SetProfileAttributes(attributesReactiveList, cabinetInfo?.Id, documentInfo?.HasAdminPermision ?? true, string.IsNullOrEmpty(documentInfo?.Id));
                if (Model.SelectedDirectoryModel != null && cabinetInfo != null)
                {
                    // Attributes bound to the workspace are disabled according to the selected
                    // directory's item type and the cabinet's workspace attribute.
                    this.DisableWorkspaceBasedProfileAttributes(Model.SelectedDirectoryModel.ItemType, cabinetInfo.WorkspaceAttributeId);
                }
                // Read-only attributes stay locked unless the user administers the cabinet;
                // missing cabinet info counts as a non-admin.
                this.DisableReadOnlyAttributes(cabinetInfo?.IsUserCabinetAdmin ?? false);

            }
            else
            {
                ProfileAttributes.Clear();
            }
        }

        /// <summary>
        /// Reads the profile attributes and cabinet of the populated directory, honouring the
        /// default-email-profile option and the dialog's closing token.
        /// </summary>
        private NdDirectoryMetadata GetDirectoryMetadata()
        {
            return ProfileAttributesHelper.GetProfileAttributes(BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory, cabinetManagementAdapter, UseDefaultEmailProfile, CloseDialogCancellationTokenSource);
        }

        /// <summary>
        /// Takes the document's attributes, falling back to the directory's. When the initial
        /// metadata belongs to the same cabinet and its read-only values may still be changed, deep
        /// clones of the initial attributes win instead. For example, initial metadata in cabinet X
        /// and a document in X gives the clones; a document in cabinet Y gives its own list.
        /// </summary>
        private List<ProfileAttribute> GetProfileAttributes(NdDirectoryMetadata ndDirectoryMetadata, Tuple<DocumentInfo, string> documentMetadata, bool isCabinetAdmin)
        {
            var attributes = documentMetadata.Item1.NullCheck(info => info.ProfileAttributes, (List<ProfileAttribute>)null) ??
                             ndDirectoryMetadata.NullCheck(metadata => metadata.ProfileAttributes, (List<ProfileAttribute>)null);

            return Model.InitialMetadata.NullCheck(metadata => documentMetadata.Item2 == metadata.CabinetId, false) &&
                    ProfileAttributesHelper.CheckReadOnlyAttributesCanBeChanged(Model.InitialMetadata?.ProfileAttributes, attributes, isCabinetAdmin)
                ? Model.InitialMetadata.ProfileAttributes.Select(i => i.Clone()).Cast<ProfileAttribute>().ToList()
                : attributes;
        }

        /// <summary>
        /// Returns null when there is no closing token or closing was requested, so callers must
        /// allow for a null tuple.
        /// </summary>
        private Tuple<CabinetInfo, CabinetMetadata, NdCabinetSettings> GetSpecificCabinetMetadata(string cabinetId)
        {
            if (CloseDialogCancellationTokenSource.NullCheck(i => !i.IsCancellationRequested, false))
            {
                return GetCabinetMetadata(cabinetId);
            }

            return null;
        }

        /// <summary>
        /// The cabinet id comes from the document when it has one, otherwise from the directory
        /// metadata; both can be null.
        /// </summary>
        private Tuple<DocumentInfo, string> GetDocumentMetadata(NdDirectoryMetadata ndDirectoryMetadata, string id)
        {
            var documentInfo = GetDocumentInfoForSelectedDocument(id);
            var cabinetId = documentInfo.NullCheck(info => info.CabinetId, (string)null) ?? ndDirectoryMetadata.NullCheck(md => md.CabinetId, (string)null);

            return Tuple.Create(documentInfo, cabinetId);
        }

        /// <summary>
        /// Synchronous chain used by the IsNewVersion pipeline and by ValidateBeforeSave: it reads
        /// directory metadata, then the document and its cabinet id, then cabinet metadata. It also
        /// records the document's original attribute values for the DLP move check.
        /// </summary>
        private LoadLocationMetadataResult GetMetadata(string id)
        {
            var ndDirectoryMetadata = GetDirectoryMetadata();
            var documentMetadata = GetDocumentMetadata(ndDirectoryMetadata, id);
            var specificCabinetMetadata = GetSpecificCabinetMetadata(documentMetadata.Item2);

            selectedDocumentOriginalAttributes = documentMetadata?.Item1?.ProfileAttributes?.ToDictionary(attr => attr.Id,
                attr => attr.Value);

            var colls = GetProfileAttributes(ndDirectoryMetadata, documentMetadata, specificCabinetMetadata.Item1?.IsUserCabinetAdmin ?? false);
            // Filing to closed values is checked only when there are attributes to edit; it is
            // false otherwise.
            var allowClosedAttributes = colls != null && colls.Any() && LocationMetadataLoadingHelper.CheckFilingToClosedAttributesAllowed(specificCabinetMetadata?.Item1, adapter);

            return new LoadLocationMetadataResult(specificCabinetMetadata?.Item1, specificCabinetMetadata?.Item2, specificCabinetMetadata?.Item3,
                colls, documentMetadata.Item1, allowClosedAttributes);
        }

        /// <summary>
        /// On the current-document node the document is requested at the current document's
        /// version; elsewhere no version is passed. A null id gives null, and a failed call also
        /// gives null through ToResult.
        /// </summary>
        private DocumentInfo GetDocumentInfoForSelectedDocument(string id)
        {
            if (IsCurrentDocumentSelected)
            {
                return id
                    .NullCheck(s => ndFileExplorerAdapter
                        .GetDocumentInfo(s, currentDocumentItemViewModel.CurrentDocumentInfo.Version,
                            OptionalAttributesHolder.SaveDialogViewModelGetDocumentInfoForSelectedDocument)
                        .ToResult((DocumentInfo)null));
            }

            return id
                .NullCheck(s => ndFileExplorerAdapter
                    .GetDocumentInfo(s, optionalAttributes: OptionalAttributesHolder.SaveDialogViewModelGetDocumentInfoForSelectedDocument)
                    .ToResult((DocumentInfo)null));
        }

        /// <summary>
        /// Loads location or document metadata off the UI thread and applies it on the UI thread.
        /// If closing was already requested it returns an empty disposable and does nothing.
        /// </summary>
        private IDisposable RunLoadingProcess(string id)
        {
            if (CloseDialogCancellationTokenSource.NullCheck(i => i.IsCancellationRequested, false))
            {
                return Disposable.Empty;
            }

            // IsLoading blocks the browser's parent container and disables saving until the load
            // ends.
            IsLoading = true;
            ShowSaveButtonTooltip = false;

            // Security templates get no attributes while loading; the true argument marks the
            // loading state.
            SecurityTemplatesViewModel.UpdateProfileAttributes(null, true);

            // On failure the loading state is reset before the error is rethrown, because the
            // success handler's finally block never runs for an error.
            return LoadingMetadata(id)
                .Catch<Tuple<LoadLocationMetadataResult, DocumentInfo>, Exception>(
                    ex =>
                    {
                        IsLoading = false;
                        SecurityTemplatesViewModel.UpdateProfileAttributes(null, false);
                        return Observable.Throw<Tuple<LoadLocationMetadataResult, DocumentInfo>>(ex);
                    })
                .SubscribeUISafe(
                    tuple =>
                    {
                        // IsLoading is cleared and validation after path processing runs even if
                        // applying the metadata throws.
                        try
                        {
                            ProcessMetadata(tuple);
                        }
                        finally
                        {
                            IsLoading = false;
                            TryValidateAfterLoading();
                        }
                    },
                    exceptionLogger);
        }

        /// <summary>
        /// True when the current-document node is the populated directory; false when there is no
        /// such node.
        /// </summary>
        private bool IsCurrentDocumentSelected => currentDocumentItemViewModel.NullCheck(model => model == BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory,
            false);

        /// <summary>
        /// Sets the indicator to false and then to true, so the change is raised and the view
        /// refocuses even if the indicator was already true.
        /// </summary>
        private void ForceSetFocusToField(Action<bool> updateFocusIndicator)
        {
            updateFocusIndicator?.Invoke(false);
            updateFocusIndicator?.Invoke(true);
        }

        /// <summary>
        /// Runs on a background scheduler and returns at most one tuple of location metadata and
        /// the selected document's info. The cabinet id is taken from the document, then from
        /// directory metadata, which is read only when the document has no cabinet, then from a
        /// blocking adapter lookup by document id. Each remote step is skipped once closing is
        /// requested.
        /// </summary>
        private IObservable<Tuple<LoadLocationMetadataResult, DocumentInfo>> LoadingMetadata(string id)
        {
            return Observable.Start(() =>
                {
                    // The details section is reset and shown only when a document id was given,
                    // then filled with the list's current selection.
                    DocumentLocations.RestoreDefaultExpandedState.Execute(null);
                    DocumentLocations.IsDetailsPanelVisible = !String.IsNullOrEmpty(id);

                    DocumentLocations.SetSelectedItems.Execute(BrowserViewModel.NdItemsListViewModel.SelectedItems);

                    var selectedDocumentInfo = id.NullCheck(s => ndFileExplorerAdapter
                        .GetDocumentInfo(s, optionalAttributes: OptionalAttributesHolder.SaveDialogViewModelLoadingMetadata)
                        .ToResult((DocumentInfo)null));

                    // For the current document the new-version option is updated as soon as its
                    // info arrives, before the rest of the metadata is ready.
                    if (IsCurrentDocumentSelected && id != null)
                    {
                        OnSelectedItemModelChanged(selectedDocumentInfo);
                    }

                    var ndDirectoryMetadata = (NdDirectoryMetadata)null;

                    // Directory metadata is needed only when the document does not name its
                    // cabinet, for example when no document is selected.
                    if (string.IsNullOrEmpty(selectedDocumentInfo?.CabinetId))
                    {
                        if (CloseDialogCancellationTokenSource.NullCheck(i => !i.IsCancellationRequested, false))
                        {
                            ndDirectoryMetadata = exceptionLogger.Process(() => ProfileAttributesHelper.GetProfileAttributes(BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory, cabinetManagementAdapter, UseDefaultEmailProfile, CloseDialogCancellationTokenSource));
                        }
                    }

                    var cabinetId = selectedDocumentInfo?.CabinetId ?? ndDirectoryMetadata?.CabinetId;

                    // The blocking .Result call waits for the adapter; it is reached only for a
                    // document that neither it nor the directory could place in a cabinet.
                    if (string.IsNullOrEmpty(cabinetId) && selectedDocumentInfo != null)
                    {
                        cabinetId = adapter.GetDocumentCabinetId(selectedDocumentInfo.Id).Result;
                    }

                    Tuple<CabinetInfo, CabinetMetadata, NdCabinetSettings> cabinetMetadata = null;
                    if (CloseDialogCancellationTokenSource.NullCheck(i => !i.IsCancellationRequested, false))
                    {
                        cabinetMetadata = GetCabinetMetadata(cabinetId);
                    }

                    List<ProfileAttribute> attributesForEdit = null;
                    var allowClosedAttributes = false;
                    if (CloseDialogCancellationTokenSource.NullCheck(i => !i.IsCancellationRequested, false))
                    {
                        // With a null cabinet tuple the admin flag falls back to false.
                        attributesForEdit = GetProfileAttributes(ndDirectoryMetadata, Tuple.Create(selectedDocumentInfo, cabinetId), cabinetMetadata.Item1?.IsUserCabinetAdmin ?? false);
                        allowClosedAttributes = attributesForEdit != null && attributesForEdit.Any() && LocationMetadataLoadingHelper.CheckFilingToClosedAttributesAllowed(cabinetMetadata?.Item1, adapter);
                    }

                    if (cabinetId != null)
                    {
                        if (CloseDialogCancellationTokenSource.NullCheck(i => !i.IsCancellationRequested, false))
                        {
                            // Templates are loaded against the selected directory model even when
                            // a document is selected.
                            LoadTemplates(cabinetId, Model.SelectedDirectoryModel,
                                cabinetManagementAdapter.GetProfileTemplates(cabinetId).ToResult<List<NdProfileTemplate>>());
                        }
                    }

                    // When the target cabinet is the one in the initial metadata, the attributes
                    // are used as they are. Otherwise the helper builds the result with the
                    // cabinet's default profile. A missing list becomes an empty one in both
                    // cases.
                    var loadLocationMetadataResult = Model.InitialMetadata.NullCheck(metadata => cabinetId == metadata.CabinetId, false)
                        ? new LoadLocationMetadataResult(cabinetMetadata?.Item1, cabinetMetadata?.Item2, cabinetMetadata?.Item3, attributesForEdit ?? new List<ProfileAttribute>(), null, allowClosedAttributes)
                        : LocationMetadataLoadingHelper.BuildLoadLocationMetadataResultWithDefaultProfile(cabinetMetadata?.Item1, cabinetMetadata?.Item2, cabinetMetadata?.Item3,
                                attributesForEdit ?? new List<ProfileAttribute>(),
                                cabinetManagementAdapter, exceptionLogger,
                                allowClosedAttributes);

                    return Tuple.Create(loadLocationMetadataResult, selectedDocumentInfo);
                })
                .TakeWhile(_ => CloseDialogCancellationTokenSource.NullCheck(i => !i.IsCancellationRequested, false));
        }

        /// <summary>
        /// Applies a loaded tuple on the UI thread: attributes, cabinet flags, visibility, the
        /// selected item model and, for a document, the version labels and the original-document
        /// fields of the save model.
        /// </summary>
        private void ProcessMetadata(Tuple<LoadLocationMetadataResult, DocumentInfo> tuple)
        {
            var loadMetadataResult = tuple.Item1;
            var documentInfo = tuple.Item2;

            // Without a location profile the existing attribute view models are kept and only the
            // metadata and flags are refreshed.
            if (loadMetadataResult?.LocationProfile != null)
            {
                Model.AllowClosedAttributes = loadMetadataResult.AllowClosedAttributes;
                InitializeProfileAttributes(loadMetadataResult?.LocationCabinetInfo, loadMetadataResult?.LocationProfile, documentInfo, Model.AllowClosedAttributes == true);
            }

            SetMetadata(loadMetadataResult, BrowserViewModel.NavigationTreeViewModel.SuggestedLocationsLoadingData);

            RefreshCabinetData(loadMetadataResult?.LocationCabinetInfo, loadMetadataResult?.LocationProfile);

            RefreshShowProfileAttributesAndSecurityTemplates();

            Model.SelectedItemModel = documentInfo;
            DisplayErrors = false;

            // Sub-versions are offered only for a document in a cabinet whose version scheme is
            // IncrementalLabels.
            IsSubversioningEnabled = documentInfo != null && loadMetadataResult?.LocationCabinetSettings?.VersionScheme == VersionScheme.IncrementalLabels;

            if (documentInfo != null)
            {
                // Choosing an existing document defaults to saving it as a new version.
                IsNewVersion = true;

                if (!IsSubversioningEnabled || CleanVersionDataOnFirstMetaDataLoading)
                {
                    IsSubVersion = false;
                }

                if (CleanVersionDataOnFirstMetaDataLoading)
                {
                    VersionName = VersionDescription = string.Empty;
                }
                // The skip applies to a single load; later loads clean the version fields again.
                CleanVersionDataOnFirstMetaDataLoading = true;

                // The latest label is read as [major, minor], falling back to [Version, 0]. For
                // example, [3, 2] gives a full label "4" and a sub label "3.3"; with no label and
                // Version 7 they are "8" and "7.1".
                var currentLatestVersionLabel = documentInfo.LatestVersionLabel ?? new[] { documentInfo.Version, default(int) };

                NewFullVersionLabel = (currentLatestVersionLabel[0] + 1).ToString();
                NewSubVersionLabel = $"{currentLatestVersionLabel[0]}.{currentLatestVersionLabel[1] + 1}";
                // The chained assignment gives the file name and the stored original name the
                // document's name. The remaining fields identify the document and version that a
                // save refers to.
                Model.SaveDtoModel.OriginalDocumentName = FileName = documentInfo.Name;
                Model.SaveDtoModel.OriginalDocumentId = documentInfo.Id;
                Model.SaveDtoModel.OriginalDocumentIdentifier = documentInfo.Identifier;
                Model.SaveDtoModel.OriginalDocumentVersion = documentInfo.Version;
                Model.SaveDtoModel.OriginalDocumentVersionLabel = documentInfo.VersionLabel;
                Model.SaveDtoModel.OriginalDocumentOfficialVersion = documentInfo.Versions?.Versions?.FirstOrDefault(version => version.Official)?.Number;

                if (FileName != documentInfo.Name)
                {
                    isFileNameUpdatedFromFilesList = true;
                }
            }
        }

        /// <summary>
        /// Reacts to file-name changes while a directory's content is shown. The from-files-list
        /// flag is consumed first, so it affects only this one change.
        /// </summary>
        private void OnFileNameChanged(string fileName)
        {
            var isFileNameChangedOnFileChange = isFileNameUpdatedFromFilesList;
            isFileNameUpdatedFromFilesList = false;

            if (BrowserViewModel.NdItemsListViewModel.DirectoryContent == null) return;

            // A name typed by the user, outside new-version mode, means a new document, so
            // do-not-copy attribute values are cleared.
            if (!isViewUnloaded && !isFileNameChangedOnFileChange && !IsNewVersion)
            {
                ClearDoNotCopyAttributes();
            }

            // On the current-document node, typing a name outside new-version mode drops the
            // selected item so the save becomes a new copy.
            if (IsCurrentDocumentSelected && !IsNewVersion)
            {
                BrowserViewModel.NdItemsListViewModel.SelectedItem = null;
                return;
            }

            // Elsewhere, typing a new name moves away from the selected file and reloads the
            // metadata of the location itself.
            if (BrowserViewModel.NdItemsListViewModel.SelectedItem != null && !isFileNameChangedOnFileChange && !IsNewVersion)
            {
                BrowserViewModel.NdItemsListViewModel.SelectedItem = null;
                loadMetadata.Execute(null);
            }
        }

        /// <summary>
        /// Handles new content of the populated directory. The current-document and compare nodes
        /// auto-select their first item; other locations reset attributes and new-version mode.
        /// </summary>
        private void OnSelectedDirectoryContentChanged(IEnumerable<DirectoryContentItemViewModel> viewModels)
        {
            if (IsCurrentDocumentSelected)
            {
                BrowserViewModel.NdItemsListViewModel.SelectedItem = viewModels.FirstOrDefault();
                // Extension matching is switched back on, so selecting the current document picks
                // its own file type from now on.
                currentDocumentItemViewModel.IgnoreDocumentExtensionForSaveType = false;

                CreateCurrentDocumentSubscription();

                return;
            }

            if (compareDocumentsItemViewModel.NullCheck(model => model == BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory, false))
            {
                BrowserViewModel.NdItemsListViewModel.SelectedItem = viewModels.FirstOrDefault();
                return;
            }

            Model.ProfileAttributes?.Clear();
            IsNewVersion = false;

            // With nothing selected, the location's own metadata is loaded; a selection loads
            // through the selection pipeline instead.
            if (BrowserViewModel.NdItemsListViewModel.SelectedItem == null)
            {
                loadMetadata.Execute(null);
            }
        }
        /// <summary>
        /// A null document turns new-version mode off and disables the option. Any change also
        /// drops the stored overwrite answer, so the next save asks again.
        /// </summary>
        private void OnSelectedItemModelChanged(DocumentInfo info)
        {
            var isCurrentDocumentNull = info == null;
            if (isCurrentDocumentNull) IsNewVersion = false;

            IsNewVersionEnabled = !isCurrentDocumentNull;

            RefreshShowProfileAttributesAndSecurityTemplates();
            Model.OverwriteConfirmationAnswer = null;
        }

        /// <summary>
        /// Closes with true and a null result, so the save continues outside the repository; if
        /// closing fails the dialog closes with false.
        /// </summary>
        private void SaveLocaly()
        {
            exceptionLogger.Process(() =>
            {
                Model.Result = null;
                CloseDialogCommand.Execute(true);
            },
                () => CloseDialogCommand.Execute(false));
        }

        /// <summary>
        /// Attributes count as present only when cabinet info exists; an empty or null list gives
        /// false.
        /// </summary>
        private void RefreshCabinetData(CabinetInfo cabinetInfo, List<ProfileAttribute> profileAttributes)
        {
            hasCabinetInfo = cabinetInfo != null;

            hasProfileAttr = hasCabinetInfo && (profileAttributes?.Any() ?? false);
        }

        /// <summary>
        /// New-version mode, unless forced visible, disables the enabled attributes, restores their
        /// initial values and clears both templates. Otherwise the attributes disabled earlier are
        /// re-enabled. After that it recomputes the visibility flags.
        /// </summary>
        private void RefreshShowProfileAttributesAndSecurityTemplates()
        {
            if (!isViewUnloaded)
            {
                if (IsNewVersion && !Model.ForceShowProfileAttributes)
                {
                    if (ProfileAttributes != null) profileAttributesToEnableOnIsNewVersionUnchecked.AddRange(ProfileAttributes.Where(attribute => attribute.IsEnabled));

                    foreach (var attribute in profileAttributesToEnableOnIsNewVersionUnchecked)
                    {
                        attribute.DisableProfileAttribute();
                        attribute.RestoreInitialValue();
                    }

                    ProfileTemplatesViewModel.SelectedProfileTemplate = null;
                    SecurityTemplatesViewModel.SelectedSecurityTemplate = null;
                }
                else
                {
                    foreach (var attribute in profileAttributesToEnableOnIsNewVersionUnchecked)
                    {
                        attribute.EnableProfileAttribute();
                    }

                    profileAttributesToEnableOnIsNewVersionUnchecked.Clear();
                }
            }

            // Templates are shown instead of attributes for a virtual container with nothing
            // selected.
            var shouldShowTemplates = BrowserViewModel.NdItemsListViewModel.SelectedItem == null &&
                BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory?.IsRenviDexVirtualContainer == true;

            EnableTemplatesSection = !IsNewVersion || Model.ForceShowProfileAttributes;
            // Attributes are hidden for such a container; otherwise they show when they exist or
            // when a non-container item is selected.
            ShowProfileAttributes = !shouldShowTemplates &&
                (hasProfileAttr || BrowserViewModel.NdItemsListViewModel.SelectedItem?.IsContainer == false);
            // For example, attributes present in new-version mode without forced display give a
            // read-only section, a disabled templates section and hidden security templates.
            AreProfileAttributesEditable = hasProfileAttr && (!IsNewVersion || Model.ForceShowProfileAttributes);
            ShowSecurityTemplates = hasCabinetInfo && !AreProfileAttributesEditable && !IsNewVersion;

            // Security templates receive the attribute values only while the templates section is
            // enabled.
            if (EnableTemplatesSection)
            {
                SecurityTemplatesViewModel.UpdateProfileAttributes(ProfileAttributes?.ToList(), false);
            }
        }

        /// <summary>
        /// Runs on a worker thread. It sets the location path from the address bar, saves through
        /// the adapter and, on success, stores the navigation location for next time unless the
        /// current or compare node was populated.
        /// </summary>
        private Tuple<SaveDialogViewModel, OperationResult<BaseAfterSaveCommand>, Exception> OnSaveSelected(SaveDialogViewModel viewModel)
        {
            viewModel.Model.SaveDtoModel.LocationPath = browserViewModel.AddressBarItems.NullCheck(items => PathGeneratorHelper.ConvertPathItemsToSolidPath(items));
            var result = adapter.Save(viewModel.Model.SaveDtoModel);

            if (result.HasResult)
            {
                if (BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory is not CurrentDocumentItemViewModel && BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory is not CompareDocumentsItemViewModel)
                    NavigationSettingsHelper.SaveNavigationLocation(BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory, ndFileExplorerAdapter, exceptionLogger);
            }

            return Tuple.Create(viewModel, result, (Exception)null);
        }

        /// <summary>
        /// Used when the save threw an exception. The dialog still closes successfully, with a
        /// command that saves the document to a unique local backup file and then shows an error
        /// notification naming that file.
        /// </summary>
        private void ShowNotificationAndCloseSaveDialog()
        {
            var backupFileName = adapter.CreateUniqueBackupFileForCurrentUser(Model.FileName + "." + Model.SelectedExtension.Extension);

            var afterSaveCommand = new SaveAsDocumentCommand(Model.SelectedExtension)
            {
                InitialFileName = Model.SaveDtoModel.InitialFileName,
                SaveFileName = backupFileName
            };

            var currentDocumentId = null as string;
            var currentDocumentIdentifier = null as string;
            var currentDocumentVersion = 0;
            var currentDocumentVersionLabel = null as string;

            // Version and id are reported only when saving onto a selected document; for an
            // AsNewFile or AsType answer they stay empty and 0.
            if (Model.SelectedItemModel != null && Model.OverwriteConfirmationAnswer != OverwriteConfirmationResult.AsNewFile && Model.OverwriteConfirmationAnswer != OverwriteConfirmationResult.AsType)
            {
                currentDocumentVersion = Model.SelectedItemModel.Version;
                currentDocumentVersionLabel = Model.SelectedItemModel.VersionLabel;
                currentDocumentId = Model.SelectedItemModel.Id;
                currentDocumentIdentifier = Model.SelectedItemModel.Identifier;
            }

            var notifyStatus = new NotifyStatusModel
            {
                Name = Model.FileName,
                Extension = Model.SelectedExtension.Extension,
                Version = currentDocumentVersion,
                VersionLabel = currentDocumentVersionLabel,
                Status = NotificationStatus.Error,
                Message = string.Format(Properties.Resources.SaveFailedMessageForWEPP, Path.GetFileName(backupFileName)),
                Id = currentDocumentId,
                Identifier = currentDocumentIdentifier,
                IsVersionSpecific = true,
                IsTopMostWindow = false,
                BackupFileName = backupFileName,
                CreatedBy = Model.DocumentEchoInfo?.CreatedBy ?? string.Empty
            };

            // A backup-created tracing event is published only when tracing is enabled in the
            // environment.
            if(environmentHelper.IsSplunkTracingEnabled)
            {
                splunkEventsPublisher.LogLocalBackupFileCreated(
                    TargetProcessInfo.GetSnapshot(),
                    new LocalBackupFileCreated
                    {
                        DocumentId = currentDocumentIdentifier,
                        EnvelopeId = currentDocumentId,
                        Version = currentDocumentVersion
                    });
            }

            var onSuccess = new ShowMessageOnSaveFailCommand(notifyStatus);

            afterSaveCommand.OnSuccess = onSuccess;
            // The result is set as successful, so the caller runs the backup command rather than
            // treating the dialog as failed.
            SetSaveOperationResult(OperationResult.Successful<BaseAfterSaveCommand>(afterSaveCommand));
            DialogSavingProcessState = SavingProcessState.Success;
            
            CloseDialogCommand.Execute(true);
        }

        /// <summary>
        /// The exception item leads to the backup path. A connection problem records the result and
        /// leaves the dialog open. Any other result is recorded and closes the dialog only when it
        /// carries a value.
        /// </summary>
        private void SaveCompleted(Tuple<SaveDialogViewModel, OperationResult<BaseAfterSaveCommand>, Exception> tuple)
        {
            try
            {
                var viewModel = tuple.Item1;
                var operationResult = tuple.Item2;

                if (tuple.Item3 != null)
                {
                    ShowNotificationAndCloseSaveDialog();
                }
                else if (ConnectionIssueStatusesHelper.IsConnectionIssue(operationResult.Status))
                {
                    viewModel.SetSaveOperationResult(operationResult);
                }
                else
                {
                    viewModel.SetSaveOperationResult(operationResult);

                    if (operationResult.HasResult)
                    {
                        DialogSavingProcessState = SavingProcessState.Success;
                        viewModel.CloseDialogCommand.Execute(true);
                    }
                }
            }
            finally
            {
                // Always ends the saving process, whichever branch ran or threw.
                FinishDialogSavingProcess();
            }
        }

        /// <summary>
        /// Save-as-type is enabled when saving a new version or when no file is selected. Selecting
        /// a file, or a change of that condition while a file is selected, also updates
        /// SelectedExtension.
        /// </summary>
        private ObservableAsPropertyHelper<bool> CreateFilePropertiesEnabledPropertyHelper()
        {
            var selectedIsFileItem = BrowserViewModel
                .WhenAnyValue(vm => vm.NdItemsListViewModel.SelectedItem)
                .Select(i => i is FileItemViewModel);

            BrowserViewModel
                .WhenAnyValue(vm => vm.NdItemsListViewModel.SelectedItem)
                .Where(i => i is FileItemViewModel)
                .SubscribeSafe(i => SelectedExtension = GetAppropriateFileExtension(i), exceptionLogger);

            var helper = this
                .WhenAnyValue(viewModel => viewModel.IsNewVersion)
                .CombineLatest(selectedIsFileItem, (isNew, isSelected) => isNew || !isSelected);

            // An enabled type picks the adapted extension for the selected file; a disabled type
            // fixes it to the file's exact extension.
            helper
                .Where(_ => BrowserViewModel.NdItemsListViewModel.SelectedItem is FileItemViewModel)
                .SubscribeSafe(typeEnabled => SelectedExtension = typeEnabled
                        ? GetAppropriateFileExtension(BrowserViewModel.NdItemsListViewModel.SelectedItem)
                        : SupportedExtensions.FirstOrDefault(e =>
                            e.Extension == ((FileItemViewModel)BrowserViewModel.NdItemsListViewModel.SelectedItem).Model.Extension),
                    exceptionLogger);

            // The property change is raised on the main thread scheduler, because the source
            // streams may tick elsewhere.
            return new ObservableAsPropertyHelper<bool>(helper, _ => this
                .RaisePropertyChanged(vm => vm.IsSaveAsTypeEnabled), scheduler: RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Returns the filter item for a selected file's type. On the current-document node with
        /// the ignore flag set, the current choice is kept. Otherwise the file's extension is
        /// matched case-insensitively and then mapped through CompatibilityConvertedFormats, for
        /// example a map of "doc" to "docx" returns the "docx" item when it is supported.
        /// </summary>
        private DocumentTypeFilterItem GetAppropriateFileExtension(DirectoryContentItemViewModel fileItemViewModel)
        {
            if (IsCurrentDocumentSelected && currentDocumentItemViewModel.IgnoreDocumentExtensionForSaveType)
            {
                return SelectedExtension;
            }

            var originalExtension = SupportedExtensions.FirstOrDefault(e => string.Equals(e.Extension, ((FileItemViewModel)fileItemViewModel).Model.Extension, StringComparison.OrdinalIgnoreCase));

            if (CompatibilityConvertedFormats == null)
            {
                return originalExtension;
            }

            var convertedExtension = CompatibilityConvertedFormats.ContainsKey(originalExtension.Extension)
                ? SupportedExtensions.FirstOrDefault(filter => filter.Extension == CompatibilityConvertedFormats[originalExtension.Extension])
                : originalExtension;

            return SupportedExtensions.FirstOrDefault(e => e.Extension == convertedExtension.Extension);
        }

        /// <summary>
        /// Follows the list selection until the populated directory next changes; Skip(1) ignores
        /// its current value. The node and its address bar item are titled as a new document when
        /// nothing is selected, and as the current document otherwise. When the subscription ends,
        /// the node's title goes back to the current-document title.
        /// </summary>
        private void CreateCurrentDocumentSubscription()
        {
            currentDocumentLocationSubscription.NullCheck(d => d.Dispose());

            currentDocumentLocationSubscription = this.WhenAnyValue(p => p.BrowserViewModel.NdItemsListViewModel.SelectedItem)
                .TakeUntil(this.WhenAnyValue(p => p.BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory).Skip(1))
                .Finally(() => currentDocumentItemViewModel.SetName(Properties.Resources.CurrentDocumentTitle))
                .SubscribeUISafe(
                    selectedItem =>
                    {
                        var title = selectedItem == null
                            ? Properties.Resources.CurrentDocumentNewDocumentTitle : Properties.Resources.CurrentDocumentTitle;

                        browserViewModel.AddressBarItems.FirstOrDefault(item => item.Tag == currentDocumentItemViewModel)
                            .NullCheck(item => item.Title = title);

                        currentDocumentItemViewModel.SetName(title);

                        // An empty selection means saving a new copy, so do-not-copy values are
                        // cleared once loading ends.
                        if (selectedItem == null)
                        {
                            clearDoNotCopyAttributesWhenLoaded = true;
                        }
                    },
                    exceptionLogger);
        }

        /// <summary>
        /// Loads the layout saved under this type's name, or the default one. The property is
        /// static, so every instance shares the last loaded layout.
        /// </summary>
        private void InitializeVisualParameters()
        {
            DialogVisualParameters = ndFileExplorerAdapter.LoadDialogViewProperties(GetType().Name) ?? DialogVisualParameters.SaveDialogDefault;
            GroupedAttributesPanelSplitterPosition = new GridLength(DialogVisualParameters.GroupedProfileSpliterPosition);
            BrowserViewModel.SetDialogVisualParameters(DialogVisualParameters);

            BrowserViewModel.DetailsPanelViewModel.IsDetailsPanelOpened = false;
        }

        /// <summary>
        /// Arguments arrive in the order of the WhenAny selectors in Initialize: isloading carries
        /// AreProfileAttributesLoading, isDialogLoading carries IsLoading and
        /// isProfileAttributesLoading carries IsDocumentAttrsLoading. Saving needs no loading in
        /// progress and a valid target, meaning a new version, a filing container outside
        /// collaboration and clipboard areas, the current-document node or a selected file. It also
        /// needs a non-blank name and either a selection or a non-virtual populated directory.
        /// </summary>
        private bool GetSaveEnabled(
            IObservedChange<SaveDialogViewModel, bool> isloading,
            IObservedChange<SaveDialogViewModel, bool> isBrowserLoading,
            IObservedChange<SaveDialogViewModel, StorageItemInfo> selectedDirectoryModel,
            IObservedChange<SaveDialogViewModel, bool> isNewVersion,
            IObservedChange<SaveDialogViewModel, string> fillingContainerId,
            IObservedChange<SaveDialogViewModel, string> fileName,
            IObservedChange<SaveDialogViewModel, DirectoryContentItemViewModel> selectedItem,
            IObservedChange<SaveDialogViewModel, bool> isDialogLoading,
            IObservedChange<SaveDialogViewModel, bool> isProfileAttributesLoading,
            IObservedChange<SaveDialogViewModel, ItemViewModel> selectedDirectory)
        {
            if (!isloading.Value && !isBrowserLoading.Value && !isDialogLoading.Value &&
                (isNewVersion.Value || fillingContainerId.Value != null && selectedDirectoryModel.Value.NullCheck(
                        i => i.ItemType != StorageItemType.CollaborationArea && i.ItemType != StorageItemType.Clipboard, false) ||
                    IsCurrentDocumentSelected || selectedItem.Value.NullCheck(item => item is FileItemViewModel, false)) &&
                !string.IsNullOrWhiteSpace(fileName.Value) &&
                !isProfileAttributesLoading.Value && (selectedItem.Value != null ||
                    selectedDirectory.Value?.IsRenviDexVirtualContainer == false))
            {
                // Only a dialog that passes every other check gets the workspace check, which may
                // also set the save button's tooltip.
                return CheckIfWorkspaceFilingIsAllowed();
            }

            return false;
        }

        /// <summary>
        /// Filing a new document into a workspaces area whose cabinet forbids it is refused and
        /// explained in a tooltip. The tooltip flag is cleared only when the next metadata load
        /// starts.
        /// </summary>
        private bool CheckIfWorkspaceFilingIsAllowed()
        {
            if (BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory?.Model?.ItemType == StorageItemType.WorkspacesArea)
            {
                if (Model.CurrentCabinet?.AllowFileInWorkspaces == false && Model.SelectedItemModel == null)
                {
                    SaveButtonTooltip = ZentaNor.Client.Common.Contracts.Properties.Resources.FilingToWorkspaceIsNotAllowed;
                    ShowSaveButtonTooltip = true;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Stores the result and last operation status on the model, then revalidates from scratch
        /// and focuses the first error if the result made the dialog invalid.
        /// </summary>
        public void SetSaveOperationResult(OperationResult<BaseAfterSaveCommand> operationResult)
        {
            Model.Result = operationResult.ToResult((BaseAfterSaveCommand)null);
            Model.SetLastOperationResult(operationResult);

            ClearValidationCache();

            var validationResults = Validate();

            if (!validationResults.IsValid)
            {
                FocusFirstInvalidField(validationResults);
            }
        }

        #endregion

        #region BaseDialogViewModel

        /// <summary>
        /// Prepares the dialog for the current model. It disposes the previous model's
        /// subscriptions, creates the current-document and compare nodes from the model's data, and
        /// rebuilds the Save and Open commands.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            currentDocumentLocationSubscription.NullCheck(d => d.Dispose());
            modelInitializeSubscriptionsDisposable.NullCheck(d => d.Dispose());

            currentDocumentItemViewModel = null;
            compareDocumentsItemViewModel = null;

            modelInitializeSubscriptionsDisposable = new CompositeDisposable
            {
                this.ObservableForProperty(vm => vm.FileName)
                    .Select(x => x.Value)
                    .SubscribeUISafe(
                        OnFileNameChanged,
                        exceptionLogger
                )
            };

            if (Model.DocumentEchoInfo != null)
            {
                currentDocumentItemViewModel = viewModelFactory.CreateCurrentDocumentItemViewModel(Model.DocumentEchoInfo, IgnoreCurrentDocumentExtensionOnLoad);
            }

            if (Model.CompareDocumentsData != null)
            {
                compareDocumentsItemViewModel = viewModelFactory.CreateCompareDocumentsItemViewModel(Model.CompareDocumentsData);
            }

            // Save is enabled from GetSaveEnabled over ten observed values. DistinctUntilChanged
            // and the main thread scheduler raise CanExecute changes only when the result changes,
            // and only on the UI thread.
            SaveCommand = ReactiveCommand.Create(
                this.WhenAny(
                        x => x.AreProfileAttributesLoading,
                        x => x.BrowserViewModel.NdItemsListViewModel.IsLoadingDirectoryContent,
                        x => x.Model.SelectedDirectoryModel,
                        x => x.Model.IsNewVersion,
                        x => x.Model.FilingContainerId,
                        x => x.FileName,
                        x => x.BrowserViewModel.NdItemsListViewModel.SelectedItem,
                        x => x.IsLoading,
                        x => x.IsDocumentAttrsLoading,
                        x => x.BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory,
                        GetSaveEnabled)
                    .DistinctUntilChanged()
                    .ObserveOn(RxApp.MainThreadScheduler),
                scheduler: null);

            SaveCommand.SubscribeSafe(_ => OnSave(), exceptionLogger);
            modelInitializeSubscriptionsDisposable.Add(SaveCommand);

            // Open needs a finished directory load; it navigates into the selected item, so a
            // selection is required.
            OpenCommand = ReactiveCommand.Create(
                this.WhenAnyValue(vm => vm.BrowserViewModel.NdItemsListViewModel.IsLoadingDirectoryContent,
                    isloading => !isloading),
                scheduler: null);

            OpenCommand.SubscribeSafe(_ => BrowserViewModel.NavigationTreeViewModel.SelectPopulatedDirectoryChildItem(BrowserViewModel.NdItemsListViewModel.SelectedItem.Model.Id), exceptionLogger);

            modelInitializeSubscriptionsDisposable.Add(
                Model.ObservableForProperty(m => m.SelectedItemModel)
                    .SubscribeUISafe(
                        change => OnSelectedItemModelChanged(change.Value),
                        exceptionLogger));

            // The save-as-type helper subscribes to the model, so it is rebuilt and disposed with
            // each Initialize.
            isSaveAsTypeEnabled = CreateFilePropertiesEnabledPropertyHelper();
            modelInitializeSubscriptionsDisposable.Add(isSaveAsTypeEnabled);

            savingFileId = string.Empty;
            AreProfileAttributesEditable = false;
            IsFileNameFocused = false;
            // The setter also sets IsNewVersion and IsNewVersionEnabled to the model's new-version
            // flag.
            SaveAsNewVersionRequired = Model.IsNewVersion;
            IsNewVersionEnabled = Model.IsNewVersion;

            // The file name gets focus only when there is no current document.
            IsFileNameFocused = Model.DocumentEchoInfo == null;

            // The browser's parent container is blocked while metadata loads.
            this.WhenAnyValue(vm => vm.IsLoading)
                .SubscribeUISafe(
                    isBlocked => BrowserViewModel.IsParentContainerBlocked = isBlocked, exceptionLogger);

            // Turning new-version mode on moves focus to the version name, even if that field had
            // focus already.
            this.WhenAnyValue(vm => vm.IsNewVersion)
                .Where(value => value)
                .SubscribeUISafe(
                    _ => ForceSetFocusToField(value => IsVersionNameFocused = value), exceptionLogger)
                .DisposeWith(this);

            // Leaving new-version mode drops any version name and description typed so far.
            this.WhenAnyValue(vm => vm.IsNewVersion)
                .Where(value => !value)
                .SubscribeUISafe(
                    _ => VersionName = VersionDescription = string.Empty, exceptionLogger)
                .DisposeWith(this);

            // A required new version turns the sub-version flag off, and otherwise on, unless the
            // next load is told to keep the version data.
            this.WhenAnyValue(viewModel => viewModel.SaveAsNewVersionRequired)
                .Where(_ => CleanVersionDataOnFirstMetaDataLoading)
                .SubscribeUISafe(
                    value => IsSubVersion = !value,
                    exceptionLogger).DisposeWith(this);
        }

        /// <summary>
        /// Chooses the initial location and loads the tree. It defaults to the last used location;
        /// a plain save with no current or compare node uses one of two navigation settings,
        /// depending on whether suggested-location data exists.
        /// </summary>
        protected override void OnViewLoaded()
        {
            isViewUnloaded = false;
            BrowserViewModel.SearchViewModel.SearchText = string.Empty;

            var navigationSettings = NavigationSettingsHelper.GetNavigationSettings(adapter, exceptionLogger);

            var navigation = LocationNavigationSettings.FromLastUsed;

            if (!Model.IsNewVersion && currentDocumentItemViewModel == null && compareDocumentsItemViewModel == null)
            {
                navigation = BrowserViewModel.NavigationTreeViewModel.SuggestedLocationsLoadingData == null
                    ? navigationSettings.WEPPSaveNavigation
                    : navigationSettings.OutlookSaveNavigation;
            }

            BrowserViewModel.NdItemsListViewModel.WorkspacesViewType = navigationSettings.WorkspacesDefaultView;
            BrowserViewModel.NavigationTreeViewModel.FocusOnInitialNavigation = false;
            BrowserViewModel.NavigationTreeViewModel.LoadNavigationItems(
                navigation,
                navigationSettings.WorkspacesNavigationCabinet,
                Model.CustomNavigationPath,
                false,
                Model.IgnoreLocationIfPathPresents);

            // The current-document node goes first in the tree and becomes the populated
            // directory.
            if (currentDocumentItemViewModel != null)
            {
                BrowserViewModel.NavigationTreeViewModel.ModifyItemsCollection(() =>
                    BrowserViewModel.NavigationTreeViewModel.Items.Insert(0, currentDocumentItemViewModel));
                BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory = currentDocumentItemViewModel;
            }

            // The compare node follows the current-document node, or goes first when there is
            // none. It is populated only when no current-document node exists.
            if (compareDocumentsItemViewModel != null)
            {
                BrowserViewModel.NavigationTreeViewModel.ModifyItemsCollection(() =>
                    BrowserViewModel.NavigationTreeViewModel.Items.Insert(currentDocumentItemViewModel != null ? 1 : 0, compareDocumentsItemViewModel));
                if (currentDocumentItemViewModel == null)
                {
                    BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory = compareDocumentsItemViewModel;
                }
            }
        }

        /// <summary>
        /// Stores the splitter position with the layout and resets version, official and name
        /// state, so a reused dialog starts from a clean model state.
        /// </summary>
        protected override void OnViewUnloaded()
        {
            isViewUnloaded = true;
            isNavigationTreeLoaded = false;
            DialogVisualParameters.GroupedProfileSpliterPosition = GroupedAttributesPanelSplitterPosition.Value;
            BrowserViewModel.SaveDialogVisualParameters(DialogVisualParameters, GetType());
            IsNewVersion = false;
            IsOfficialVersion = false;
            FileName = string.Empty;
            base.OnViewUnloaded();
        }

        /// <summary>
        /// Choosing the local browser saves outside the repository. For a current document it first
        /// checks the DLP export rule and stays open with a message on violation. Any other
        /// directory raises a change for every property, using the empty name.
        /// </summary>
        protected override void OnSelectedDirectoryChanged(ItemViewModel selectedDirectory)
        {
            base.OnSelectedDirectoryChanged(selectedDirectory);

            if (selectedDirectory is LocalBrowserItemViewModel)
            {
                if (!string.IsNullOrEmpty(currentDocumentItemViewModel?.CurrentDocumentEchoInfo?.Id))
                {
                    var result = dlpRuleChecker.CheckRule(
                        new EnvelopeIdDescription
                        {
                            StringRepresentation = currentDocumentItemViewModel.CurrentDocumentEchoInfo.Id,
                            VersionNumber = currentDocumentItemViewModel.CurrentDocumentEchoInfo.Version
                        },
                        DlpRules.ExportOutsideTheRepository
                    ).Result;

                    if (!result.HasPassed)
                    {
                        DlpHelper.ShowViolationMessage(result, dialogFactory);
                        return;
                    }
                }

                SaveLocaly();
            }
            else
            {
                this.RaisePropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Trims the version description, resets the last operation result and drops the overwrite
        /// answer when a different document than the answered one is selected before the base save
        /// runs.
        /// </summary>
        protected override void OnSave()
        {
            VersionDescription = VersionDescription.Trim();

            Model.SetLastOperationResult(OperationResult.Successful());
            if (Model.SelectedItemModel.NullCheck(i => i.Id != savingFileId, false))
            {
                Model.OverwriteConfirmationAnswer = null;
            }

            ClearValidationCache();
            IsFileNameFocused = false;

            base.OnSave();
        }

        /// <summary>
        /// Returns the container to file into when a document is saved as new. It is empty without
        /// a selected item or directory, in collaboration or clipboard areas, and in a virtual or
        /// missing populated directory. A library gives its id only with forced foldering, and a
        /// workspaces area only when filing there is allowed.
        /// </summary>
        protected override string GetOverwriteAsNewDocumentContainerContainerId(bool? allowFileInWorkspaces, bool? forceFolderingEnabled)
        {
            if (Model.SelectedItemModel == null || Model.SelectedDirectoryModel == null || Model.SelectedDirectoryModel.ItemType == StorageItemType.CollaborationArea || Model.SelectedDirectoryModel.ItemType == StorageItemType.Clipboard ||
                (BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory?.IsRenviDexVirtualContainer ?? true))
            {
                return string.Empty;
            }

            switch (Model.SelectedDirectoryModel.ItemType)
            {
                case StorageItemType.Library:
                    return forceFolderingEnabled ?? false ? Model.SelectedDirectoryModel.Id : string.Empty;
                case StorageItemType.WorkspacesArea:
                    return allowFileInWorkspaces ?? false ? Model.SelectedDirectoryModel.Id : string.Empty;
            }

            return Model.SelectedDirectoryModel.Id;
        }

        /// <summary>
        /// Checks the DLP collaboration-spaces rule for the current document when it would be saved
        /// into a collaboration space. An AsCopy answer skips the check.
        /// </summary>
        public bool CheckDlpSaveToCollaborationSpaceRule(OverwriteConfirmationResult? overwriteConfirmationAnswer)
        {
            try
            {
                if (overwriteConfirmationAnswer != OverwriteConfirmationResult.AsCopy)
                {
                    var currentDirectory = BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory;

                    var repositoryId = currentDirectory.GetParentRepository()?.Id;
                    // The target counts as changed when no document is selected, the selection is
                    // not the current document, or the answer is WorkspaceRelated.
                    var isSelectedItemModelChanged = Model.SelectedItemModel == null || Model.SelectedItemModel.Id != Model.DocumentEchoInfo?.Id || overwriteConfirmationAnswer == OverwriteConfirmationResult.WorkspaceRelated;

                    if (Model.DocumentEchoInfo != null
                        && LocationMetadataLoadingHelper.CheckCollabSpaceIsContainerForDocumentSaving(
                            ndFileExplorerAdapter,
                            Model.SelectedItemModel,
                            currentDirectory,
                            isSelectedItemModelChanged))
                    {
                        return CheckDlpRule(
                            Model.DocumentEchoInfo.Id,
                            Model.DocumentEchoInfo.Version,
                            DlpRules.CollaborationSpaces,
                            repositoryId);
                    }
                }

                return true;
            }
            catch (Processed302And500Exception e)
            {
                // A wrapped NdException is rethrown on its own so callers see the repository
                // error; other wrapped errors propagate unchanged.
                if (e.InnerException is NdException) 
                    throw e.InnerException;
                throw;
            }
        }

        /// <summary>
        /// The move rule is checked only when a workspace attribute differs from the value recorded
        /// when the document's metadata was loaded.
        /// </summary>
        private bool CheckDlpMoveRule(List<ProfileAttributeViewModel> workspaceAttributes)
        {
            return !CheckAttributesWereChanged(workspaceAttributes, selectedDocumentOriginalAttributes)
                   || CheckDlpRule(Model.SelectedItemModel.Id,
                       Model.SelectedItemModel.Version,
                       DlpRules.MoveDocument,
                       Model.SelectedItemModel.RepositoryId);
        }

        /// <summary>
        /// Blocks on the checker's task. A missing result, a missing inner result or a failed check
        /// counts as a violation, shows the violation message and returns false.
        /// </summary>
        private bool CheckDlpRule(string documentId, int? versionNumber, DlpRules dlpRule, string repositoryId)
        {
            var result = dlpRuleChecker.CheckRule(
                new EnvelopeIdDescription
                {
                    StringRepresentation = documentId,
                    VersionNumber = versionNumber
                },
                dlpRule,
                repositoryId);

            if (!(result?.Result?.HasPassed ?? false))
            {
                DlpHelper.ShowViolationMessage(result?.Result, dialogFactory);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs before saving and returns false to stop it. It checks DLP copy and collaboration
        /// rules, asks how to overwrite an existing document, loads hidden attributes for the
        /// current document when needed, and validates with prompt-if-empty handling.
        /// </summary>
        protected override bool ValidateBeforeSave()
        {
            string currentDocumentId = currentDocumentItemViewModel?.CurrentDocumentInfo?.Id;
            int? currentDocumentVersion = currentDocumentItemViewModel?.CurrentDocumentInfo?.Version;

            // Saving the current document with nothing selected creates a new copy.
            Model.IsNewCopy = currentDocumentId != null && Model.SelectedItemModel == null;

            // Saving the current document onto any other target is subject to the copy rule.
            if (currentDocumentId != null)
            {
                if (Model.SelectedItemModel?.Id != currentDocumentId &&
                    !CheckDlpRule(currentDocumentId, currentDocumentVersion, DlpRules.CopyDocument,
                        currentDocumentItemViewModel.CurrentDocumentEchoInfo.NdDocumentEchoInfo.RepositoryId))
                {
                    return false;
                }
            }

            if (!CheckDlpSaveToCollaborationSpaceRule(Model.OverwriteConfirmationAnswer))
            {
                return false;
            }

            // Workspace and workspace-organized attributes, plus their parent view models, form
            // the set compared by the move rule.
            var workspaceAttributes = ProfileAttributes?
                .Where(attr => attr.IsWorkspaceAttribute || attr.IsWorkspaceOrganizedAttribute)
                .ToList();

            var workspaceOrganizedAttributes = workspaceAttributes?
                .Select(attr => attr.ParentViewModel)
                .Where(attr => attr != null)
                .ToList();

            if (workspaceOrganizedAttributes != null)
            {
                workspaceAttributes.AddRange(workspaceOrganizedAttributes);
            }

            // Saving onto an existing document outside new-version mode asks how to overwrite. It
            // asks again for a different document, after an AsCopy answer, or when no answer
            // exists, because a null answer counts as true.
            if (!Model.IsNewVersion && Model.SelectedItemModel != null)
            {
                if (Model.SelectedItemModel.Id != savingFileId || Model.OverwriteConfirmationAnswer.NullCheck(ans => ans == OverwriteConfirmationResult.AsCopy, true))
                {
                    var isFileNameNotChanged = true;

                    OverwriteConfirmationResult answer;

                    // On the current-document node with nothing selected, no dialog is shown; the
                    // answer is AsNewFile. Do-not-copy clearing depends on whether the name still
                    // matches the current document.
                    if (IsCurrentDocumentSelected && BrowserViewModel.NdItemsListViewModel.SelectedItem == null)
                    {
                        answer = OverwriteConfirmationResult.AsNewFile;
                        isFileNameNotChanged = FileName.Equals(currentDocumentItemViewModel?.CurrentDocumentInfo?.Name);
                    }
                    else
                    {
                        var viewModel = new OverwriteDocumentConfirmationWindowViewModel(
                            Model.FileName,
                            BrowserViewModel.NdItemsListViewModel.SelectedItem,
                            SelectedExtension);

                        var dialogResult = dialogFactory.ShowDialog<OverwriteDocumentConfirmationWindow>(viewModel);

                        // Closing the confirmation window without confirming is treated as AsCopy,
                        // which cancels the save.
                        answer = dialogResult == true
                            ? viewModel.MessageResult
                            : OverwriteConfirmationResult.AsCopy;
                    }

                    if (answer == OverwriteConfirmationResult.AsCopy)
                    {
                        return false;
                    }

                    // A new file needs the copy rule for a current document. An unchanged name
                    // clears do-not-copy values, treat-as-required flags are recomputed and cached
                    // validation results are dropped.
                    if (answer == OverwriteConfirmationResult.AsNewFile)
                    {
                        if (currentDocumentId != null && !CheckDlpRule(
                            currentDocumentId, currentDocumentVersion,
                            DlpRules.CopyDocument,
                            currentDocumentItemViewModel.CurrentDocumentEchoInfo.NdDocumentEchoInfo.RepositoryId))
                        {
                            return false;
                        }

                        if (isFileNameNotChanged)
                        {
                            ClearDoNotCopyAttributes();
                        }

                        if (ProfileAttributes != null)
                        {
                            promptIfEmptyHelper.UpdateTreatAsRequired(ProfileAttributes.Select(attribute => attribute.Model),
                                    Model.CurrentCabinet?.Id,
                                    true,
                                    true);

                            foreach (var attributeViewModel in ProfileAttributes)
                            {
                                attributeViewModel.LastValidationResults = null;
                            }
                        }
                    }

                    // The collaboration rule is checked again for the chosen answer, and a
                    // WorkspaceRelated answer must also pass the move rule.
                    if (!CheckDlpSaveToCollaborationSpaceRule(answer) || (answer == OverwriteConfirmationResult.WorkspaceRelated && !CheckDlpMoveRule(workspaceAttributes)))
                    {
                        return false;
                    }

                    // In a cabinet with forced foldering, a new file is saved as AsType instead.
                    if(Model.CurrentCabinet.ForceFoldering && answer == OverwriteConfirmationResult.AsNewFile)
                    {
                        answer = OverwriteConfirmationResult.AsType;
                    }

                    // Storing the answer and the document id lets the next save skip the question
                    // for the same document.
                    Model.OverwriteConfirmationAnswer = answer;

                    savingFileId = Model.SelectedItemModel.Id;
                    ClearValidationCache();
                }
            }

            // For the current document in new-version mode with hidden attributes, metadata is
            // loaded synchronously once, so validation can cover attributes the user has not seen.
            if (currentDocumentItemViewModel != null &&
                BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory == currentDocumentItemViewModel &&
                IsNewVersion &&
                !AreProfileAttributesEditable &&
                !Model.ForceShowProfileAttributes)
            {
                if (!hasProfileAttr)
                {
                    // Synchronously get attribute metadata and show it
                    hasProfileAttr = true;
                    var loadLocationMetadataResult = GetMetadata(ActiveRepositoryBrowserItem?.Model.Id);

                    LoadTemplates(loadLocationMetadataResult.LocationCabinetInfo?.Id, loadLocationMetadataResult.DocumentInfo,
                        loadLocationMetadataResult.LocationCabinetInfo != null ? cabinetManagementAdapter.GetProfileTemplates(loadLocationMetadataResult.LocationCabinetInfo.Id).ToResult<List<NdProfileTemplate>>() : null);

                    if (loadLocationMetadataResult?.DocumentInfo != null)
                    {
                        Model.SelectedItemModel = loadLocationMetadataResult.DocumentInfo;
                        RefreshCabinetData(loadLocationMetadataResult?.LocationCabinetInfo, loadLocationMetadataResult?.LocationProfile);
                        InitializeProfileAttributes(loadLocationMetadataResult?.LocationCabinetInfo, loadLocationMetadataResult?.LocationProfile,
                            loadLocationMetadataResult?.DocumentInfo, loadLocationMetadataResult?.AllowClosedAttributes ?? false);
                        RefreshShowProfileAttributesAndSecurityTemplates();

                        // These attributes keep their validation results when their models change,
                        // so the errors stay visible.
                        foreach (var attribute in ProfileAttributes)
                        {
                            attribute.DoNotClearValidationResultOnModelChanged = true;
                        }
                    }

                }
            }

            var validationResults = Validate();
            if (!validationResults.IsValid)
            {
                // The errors are treated as attribute errors only when none of them is on the file
                // name and attributes exist.
                var errorsInHiddenAttrs = validationResults.All(validationResult => validationResult.Key != nameof(Model.FileName)) &&
                    ProfileAttributes is not null;

                if (errorsInHiddenAttrs)
                {
                    var invalidAttributes = validationResults
                        .Select(validationResult => new
                        {
                            validationResult,
                            attrModel = validationResult.Target as ProfileAttribute
                        })
                        .Where(a => a.attrModel != null)
                        .Select(a => a.attrModel)
                        .ToArray();

                    // When attributes are hidden or already forced visible, invalid attributes
                    // force the section open and stop the save so the user can correct them.
                    if (!AreProfileAttributesEditable || Model.ForceShowProfileAttributes)
                    {
                        if (invalidAttributes.Any())
                        {
                            Model.ForceShowProfileAttributes = true;
                            RefreshShowProfileAttributesAndSecurityTemplates();
                            return false;
                        }
                    }
                    // Otherwise only the failing attributes are marked for display; the method
                    // still returns false below.
                    foreach (var attribute in ProfileAttributes.Where(attribute => validationResults.Any(validationResult => validationResult.Target == attribute.Model)))
                    {
                        attribute.ForceValidation();
                    }
                }
            }
            else if (ProfileAttributes is not null)
            {
                // For a valid form the helper may prompt about empty attributes. A definite answer
                // decides the save, and a negative one reveals the attributes for editing.
                var needsPrompt = promptIfEmptyHelper.CheckAndPrompt(ProfileAttributes.Select(attribute => attribute.Model));

                if (needsPrompt.HasValue)
                {
                    if (!needsPrompt.Value)
                    {
                        Model.ForceShowProfileAttributes = true;
                        RefreshShowProfileAttributesAndSecurityTemplates();
                    }

                    return needsPrompt.Value;
                }
            }
            
            // A new-version save has no overwrite answer, so a stale one is cleared.
            if (Model.IsNewVersion && validationResults.IsValid)
            {
                Model.OverwriteConfirmationAnswer = null;
            }

            return validationResults.IsValid;
        }

        /// <summary>
        /// Null and empty values compare as equal. For example, an original "A" with a current ""
        /// counts as changed, while null with "" does not. A null attribute list means no change.
        /// </summary>
        private bool CheckAttributesWereChanged(List<ProfileAttributeViewModel> attributes, IDictionary<int, string> originalValues)
        {
            if (attributes == null)
                return false;

            return attributes.Any(attr =>
            {
                string currentValue = null;
                if (attr.Model != null)
                    originalValues.TryGetValue(attr.Model.Id, out currentValue);

                return (!string.IsNullOrEmpty(attr.Model?.Value) || !string.IsNullOrEmpty(currentValue))
                       && attr.Model?.Value != currentValue;
            });
        }

        /// <summary>
        /// Clears values marked do-not-copy that the user has not changed, and only when saving a
        /// current document. While document attributes load, the clearing is deferred until the
        /// load ends.
        /// </summary>
        private void ClearDoNotCopyAttributes()
        {
            if (currentDocumentItemViewModel != null)
            {
                if (IsDocumentAttrsLoading)
                {
                    clearDoNotCopyAttributesWhenLoaded = true;
                    return;
                }
                clearDoNotCopyAttributesWhenLoaded = false;
                foreach (var attribute in ProfileAttributes.Where(attribute => attribute.Model.Definition.DoNotCopyContent && !attribute.Model.IsInitialValueChangedByUser))
                {
                    attribute.ClearAttributeValue();
                    attribute.DisplayErrors = DisplayErrors;
                }
            }
        }

        /// <summary>
        /// Focus goes to the first error in a fixed order: file name, version name, version
        /// description, then whatever the base class chooses.
        /// </summary>
        protected override void FocusFirstInvalidField(ValidationResults validationResults)
        {
            if (validationResults.Any(vr => vr.Key == nameof(Model.FileName)))
            {
                ForceSetFocusToField(value => IsFileNameFocused = value);

                return;
            }

            if (validationResults.Any(vr => vr.Key == nameof(Model.VersionName)))
            {
                ForceSetFocusToField(value => IsVersionNameFocused = value);

                return;
            }

            if (validationResults.Any(vr => vr.Key == nameof(Model.VersionDescription)))
            {
                ForceSetFocusToField(value => IsVersionDescriptionFocused = value);

                return;
            }

            base.FocusFirstInvalidField(validationResults);
        }

        protected override bool ShouldSetPredefinedAttributes()
        {
            // Predefined attributes apply only when no list item is selected.
            return PredefinedProfileAttributes != null && ActiveRepositoryBrowserItem == null;
        }

        protected override void OnSuccessfulValidation()
        {
            // When the callback cancels the save for the chosen type, the dialog closes with false
            // but reports success, so no failure is shown.
            if (ShouldCancelSave?.Invoke(SelectedExtension) == true)
            {
                DialogSavingProcessState = SavingProcessState.Success;
                CloseDialogCommand.Execute(false);
                return;
            }
            base.OnSuccessfulValidation();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// False until Initialize has created the helper.
        /// </summary>
        public bool IsSaveAsTypeEnabled => isSaveAsTypeEnabled.NullCheck(p => p.Value, false);

        public RepositoryBrowserViewModel BrowserViewModel => browserViewModel;

        public bool ShowBrowseLocal
        {
            get => BrowserViewModel.NavigationTreeViewModel.ShowBrowseLocal;
            set => BrowserViewModel.NavigationTreeViewModel.ShowBrowseLocal = value;
        }

        /// <summary>
        /// Backed by the model; the getter returns null without a model, and the setter raises a
        /// change only when the value differs.
        /// </summary>
        public string FileName
        {
            get => Model.NullCheck(m => m.FileName);
            set
            {
                if (Model.FileName != value)
                {
                    Model.FileName = value;
                    this.RaisePropertyChanged(vm => vm.FileName);
                }
            }
        }

        public IList<DocumentTypeFilterItem> SupportedExtensions => Model.SupportedFileTypes;

        public bool IsFileNameFocused
        {
            get => isFileNameFocused;
            set => this.RaiseAndSetIfChanged(ref isFileNameFocused, value);
        }

        public bool IsNewVersionEnabled
        {
            get => isNewVersionEnabled;
            set => this.RaiseAndSetIfChanged(ref isNewVersionEnabled, value);
        }

        public bool IsVersionNameFocused
        {
            get => isVersionNameFocused;
            set => this.RaiseAndSetIfChanged(ref isVersionNameFocused, value);
        }

        public bool IsVersionDescriptionFocused
        {
            get => isVersionDescriptionFocused;
            set => this.RaiseAndSetIfChanged(ref isVersionDescriptionFocused, value);
        }

        /// <summary>
        /// Setting this also sets IsNewVersion and IsNewVersionEnabled to the same value.
        /// </summary>
        public bool SaveAsNewVersionRequired
        {
            get => saveAsNewVersionRequired;
            set
            {
                this.RaiseAndSetIfChanged(ref saveAsNewVersionRequired, value);
                IsNewVersion = saveAsNewVersionRequired;
                IsNewVersionEnabled = saveAsNewVersionRequired;
            }
        }


        /// <summary>
        /// Null values are ignored, so the model always keeps its last non-null extension.
        /// </summary>
        public DocumentTypeFilterItem SelectedExtension
        {
            get => Model.SelectedExtension;
            set
            {
                if (Model.SelectedExtension != value && value != null)
                {
                    Model.SelectedExtension = value;
                    this.RaisePropertyChanged(vm => vm.SelectedExtension);
                }
            }
        }

        public string VersionDescription
        {
            get => Model.VersionDescription;
            set
            {
                if (Model.VersionDescription != value)
                {
                    Model.VersionDescription = value;
                    this.RaisePropertyChanged(vm => vm.VersionDescription);
                }
            }
        }

        public string VersionName
        {
            get => Model.VersionName;
            set
            {
                if (Model.VersionName != value)
                {
                    Model.VersionName = value;
                    this.RaisePropertyChanged(vm => vm.VersionName);
                }
            }
        }

        /// <summary>
        /// Each real change clears forced attribute display, refreshes attribute and template
        /// visibility, raises both properties and gives the file name focus when leaving
        /// new-version mode.
        /// </summary>
        public bool IsNewVersion
        {
            get => Model.IsNewVersion;
            set
            {
                if (Model.IsNewVersion != value)
                {
                    Model.IsNewVersion = value;
                    Model.ForceShowProfileAttributes = false;
                    RefreshShowProfileAttributesAndSecurityTemplates();
                    this.RaisePropertyChanged(vm => vm.IsNewVersion);
                    this.RaisePropertyChanged(vm => vm.AreProfileAttributesEditable);

                    IsFileNameFocused = !IsNewVersion;
                }
            }
        }

        public bool IsSubVersion
        {
            get => Model.IsSubVersion;
            set
            {
                if (Model.IsSubVersion != value)
                {
                    Model.IsSubVersion = value;
                    this.RaisePropertyChanged(vm => vm.IsSubVersion);
                }
            }
        }

        public bool IsOfficialVersion
        {
            get => Model.IsOfficialVersion;
            set
            {
                if (Model.IsOfficialVersion != value)
                {
                    Model.IsOfficialVersion = value;
                    this.RaisePropertyChanged(vm => vm.IsOfficialVersion);
                }
            }
        }

        public bool IsSubversioningEnabled
        {
            get => isSubversioningEnabled;
            set => this.RaiseAndSetIfChanged(ref isSubversioningEnabled, value);
        }

        public DirectoryContentItemViewModel ActiveRepositoryBrowserItem => BrowserViewModel.NdItemsListViewModel.SelectedItem;

        public GridLength GroupedAttributesPanelSplitterPosition
        {
            get => groupedAttributesPanelSplitterPosition;
            set => this.RaiseAndSetIfChanged(ref groupedAttributesPanelSplitterPosition, value);
        }

        public string NewFullVersionLabel
        {
            get => newFullVersionLabel;
            set => this.RaiseAndSetIfChanged(ref newFullVersionLabel, value);
        }

        public string NewSubVersionLabel
        {
            get => newSubVersionLabel;
            set => this.RaiseAndSetIfChanged(ref newSubVersionLabel, value);
        }

        public bool CreateBookmarks
        {
            get => Model.CreateBookmarks;
            set
            {
                if (Model.CreateBookmarks != value)
                {
                    Model.CreateBookmarks = value;
                    this.RaisePropertyChanged(vm => vm.CreateBookmarks);
                }
            }
        }

        public BookmarksType BookmarksType
        {
            get => Model.BookmarksType;
            set
            {
                if (Model.BookmarksType != value)
                {
                    Model.BookmarksType = value;
                    this.RaisePropertyChanged(vm => vm.BookmarksType);
                }
            }
        }

        /// <summary>
        /// Maps a source extension to the extension it should be saved as; null turns conversion
        /// off in GetAppropriateFileExtension.
        /// </summary>
        public Dictionary<string, string> CompatibilityConvertedFormats { get; set; }

        /// <summary>
        /// Static, so the layout is shared by every instance and saved from whichever dialog
        /// unloads last.
        /// </summary>
        public static DialogVisualParameters DialogVisualParameters { get; set; }

        public bool UseDefaultEmailProfile { get; set; }

        public bool IgnoreCurrentDocumentExtensionOnLoad { get; set; }

        public ICommand ViewClosingCommand { get; set; }

        public bool IsDocumentAttrsLoading
        {
            get => isDocumentAttrsLoading;
            set => this.RaiseAndSetIfChanged(ref isDocumentAttrsLoading, value);
        }

        /// <summary>
        /// Optional callback checked after successful validation; returning true for the chosen
        /// type closes the dialog without saving.
        /// </summary>
        public Func<DocumentTypeFilterItem, bool> ShouldCancelSave { get; set; }

        public DocumentLocationsSectionViewModel DocumentLocations
        {
            get => documentLocations;
            set => this.RaiseAndSetIfChanged(ref documentLocations, value);
        }

        public bool EnableTemplatesSection
        {
            get => enableTemplatesSection;
            set => this.RaiseAndSetIfChanged(ref enableTemplatesSection, value);
        }

        public bool ShowSaveButtonTooltip
        {
            get => showSaveButtonTooltip;
            set => this.RaiseAndSetIfChanged(ref showSaveButtonTooltip, value);
        }

        public string SaveButtonTooltip
        {
            get => saveButtonTooltip;
            set => this.RaiseAndSetIfChanged(ref saveButtonTooltip, value);
        }

        #endregion
    }
}
