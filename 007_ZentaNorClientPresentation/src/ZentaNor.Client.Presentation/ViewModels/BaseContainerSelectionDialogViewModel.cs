/*
 * Base view model for dialogs in which the user picks a destination container in a navigation tree
 * and, in save mode, can also name a file and fill in profile attributes. Each change of the
 * tree's PopulatedDirectory drives three pipelines: it refreshes search nodes and rebuilds the
 * address bar on a background thread, clears stale save-mode validation, and, once a subclass
 * calls InitializeProfileSubscriptions, loads cabinet metadata and profile attributes for the new
 * location. Accepting is two-phase. Typed but unapplied lookup attributes are resolved first, and
 * OnAcceptCommand runs only after attribute loading ends. Subclasses supply LoadDialogContent and
 * OnAcceptCommand and configure the dialog through the protected Initialize and Set methods.
 */
using Microsoft.Practices.EnterpriseLibrary.Validation;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Infrastructure.ProfileAttribureGroups;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.COM.Enums;
using ZentaNor.Client.Presentation.Controls;
using ZentaNor.Client.Presentation.Extensions;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public abstract class BaseContainerSelectionDialogViewModel : DialogReactiveObject, IProfileTemplatesAwareViewModel, IDataErrorInfo, IDialogViewModel
    {
        /// <summary>
        /// Tree whose PopulatedDirectory is the current selection and the source of most reactive
        /// pipelines here; the constructor ties its lifetime to this view model with DisposeWith.
        /// </summary>
        private readonly NavigationTreeViewModel navigationTreeViewModel;
        private readonly ViewModelFactory viewModelFactory;
        private readonly IInjectionContainer container;
        private readonly INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter;
        private readonly IPromptIfEmptyHelper promptIfEmptyHelper;
        private readonly IFileNameValidator fileNameValidator;
        private readonly IRepositoryOptionsHelper repositoryOptionsHelper;
        /// <summary>
        /// Replaced as a whole by the address bar pipeline; the setter links the items before
        /// storing them.
        /// </summary>
        private List<AddressBarItemViewModel> addressBarItems;
        private AddressBarItemViewModel selectedAddressBarItem;
        private AddressBarStates addressBarState;
        private NdProfileTemplate selectedProfileTemplate;
        /// <summary>
        /// Recent template of the last loaded cabinet, read from the echoing service in
        /// GetCabinetMetadata; it is still null when ProfileTemplatesViewModel is built, so
        /// SetMetadata pushes it in later.
        /// </summary>
        private NdProfileTemplate recentProfileTemplate;
        /// <summary>
        /// Cache of the last cabinet's metadata, filled by GetCabinetMetadata on the loading
        /// thread. SetMetadata derives cabinetId from it and GetCabinetMetadata reuses it when the
        /// id matches.
        /// </summary>
        private CabinetMetadata cabinetMetadata;
        /// <summary>
        /// Attributes supplied by the caller, used in place of the location's own attributes when
        /// the selected cabinet matches; cleared after first use if useOnlyOnViewLoading is set.
        /// </summary>
        private NdDirectoryMetadata initialMetaData;
        private bool useOnlyOnViewLoading;
        private bool showProfileAttributes;
        private bool isLoading;
        private bool useDefaultEmailProfile;
        private string dialogTitle;
        private string selectButtonCaption;
        /// <summary>
        /// Copied from cabinetMetadata in SetMetadata and used by ValidateSizeLimits as the cabinet
        /// to check upload sizes against.
        /// </summary>
        private string cabinetId;
        private ProfileAttributesReactiveList profileAttributes;
        private List<ProfileAttribute> attributesData;
        private bool areProfileTemplatesEnabled;
        private bool areProfileAttributesLoading;
        /// <summary>
        /// With isAllNotAppliedAttributesChecked, marks an accept deferred until lookup attributes
        /// are resolved. The AreProfileAttributesLoading subscription calls OnAcceptCommand when
        /// both are true and loading has stopped, then clears both.
        /// </summary>
        private bool isPreAcceptLoad;
        private bool isAllNotAppliedAttributesChecked;
        private bool isSearchEnabled;
        private GridLength addressBarSearchSplitterPosition;
        private ISearchNodeHelper searchNodeHelper;
        private string fileName;
        private bool isFileNameFocused;
        /// <summary>
        /// Null until the first save-mode validation. While null, FileName edits are not
        /// revalidated and the indexer reports no errors, so errors first appear after an accept
        /// attempt.
        /// </summary>
        private ValidationResults fileNameAndSelectedLocationValidationResults;
        private bool isSaveMode;
        /// <summary>
        /// Set when the view loads; SetMetadata fetches attribute groups only when it is true.
        /// </summary>
        private bool showGroupedAttributes;
        private bool triggerDefaultButtonOnSecondEnter;
        private bool showAcceptButtonTooltip;
        private string acceptButtonTooltip;
        private bool showDocumentNameEditor;
        /// <summary>
        /// File name to size map copied in SetFilesData; when null, ValidateSizeLimits performs no
        /// size checks.
        /// </summary>
        private Dictionary<string, long> filesData;

        /// <summary>
        /// Static, so every instance of every derived dialog shares one set of visual parameters.
        /// Each constructor reloads it and each unload saves it.
        /// </summary>
        public static DialogVisualParameters DialogVisualParameters { get; set; }

        public List<CabinetDisplaySettings> CabinetsToShow { get; set; }

        /// <summary>
        /// Rewritten on every indexer call, so it holds the message of the column most recently
        /// queried.
        /// </summary>
        public string Error { get; private set; }

        public bool IsNewDocument { get; set; }

        public IReactiveCommand<object> AcceptCommand { get; private set; }

        protected IDialogFactory DialogFactory { get; private set; }

        public NavigationTreeViewModel NavigationTreeViewModel
        {
            get
            {
                return this.navigationTreeViewModel;
            }
        }

        public List<AddressBarItemViewModel> AddressBarItems
        {
            get
            {
                return addressBarItems;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref addressBarItems, AddressBarItemViewModel.LinkItems(value));
            }
        }

        public AddressBarItemViewModel SelectedBarItem
        {
            get
            {
                return selectedAddressBarItem;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref selectedAddressBarItem, value);
            }
        }

        public GridLength AddressBarSearchSplitterPosition
        {
            get
            {
                return addressBarSearchSplitterPosition;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref addressBarSearchSplitterPosition, value);
            }
        }

        public AddressBarStates AddressBarState
        {
            get
            {
                return addressBarState;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref addressBarState, value);
            }
        }

        public bool IsLoading
        {
            get
            {
                return isLoading;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref isLoading, value);
            }
        }

        public bool ShowProfileAttributes
        {
            get
            {
                return showProfileAttributes;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref showProfileAttributes, value);
            }
        }

        public NdProfileTemplate SelectedProfileTemplate
        {
            get
            {
                return selectedProfileTemplate;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref selectedProfileTemplate, value);
            }
        }

        public bool TriggerDefaultButtonOnSecondEnter
        {
            get
            {
                return triggerDefaultButtonOnSecondEnter;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref triggerDefaultButtonOnSecondEnter, value);
            }
        }

        public string DialogTitle
        {
            get
            {
                return dialogTitle;
            }
        }

        public string SelectButtonCaption
        {
            get
            {
                return selectButtonCaption;
            }
        }

        public CabinetMetadata CabinetMetadata
        {
            get
            {
                return cabinetMetadata;
            }
        }

        public List<ProfileAttribute> AttributesData
        {
            get
            {
                return attributesData;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref attributesData, value);
            }
        }

        public bool AreProfileTemplatesEnabled
        {
            get
            {
                return areProfileTemplatesEnabled;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref areProfileTemplatesEnabled, value);
            }
        }

        public SearchViewModel SearchViewModel { get; private set; }

        public bool IsBunchLoad { get; set; }

        public bool AreProfileAttributesLoading
        {
            get
            {
                return areProfileAttributesLoading;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref areProfileAttributesLoading, value);
            }
        }

        public ProfileAttributesReactiveList ProfileAttributes
        {
            get
            {
                return profileAttributes;
            }
        }

        public bool IsSearchEnabled
        {
            get
            {
                return isSearchEnabled;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref isSearchEnabled, value);
            }
        }

        public string FileName
        {
            get
            {
                return fileName;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref fileName, value);
            }
        }

        public bool IsFileNameFocused
        {
            get
            {
                return isFileNameFocused;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref isFileNameFocused, value);
            }
        }

        public bool IsSaveMode
        {
            get
            {
                return isSaveMode;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref isSaveMode, value);
            }
        }

        public bool ShowDocumentNameEditor
        {
            get
            {
                return showDocumentNameEditor;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref showDocumentNameEditor, value);
            }
        }

        public IList<StorageItemType> ForbiddenContainerTypes { get; set; }

        public IExceptionLogger Logger { get; private set; }

        public IMessageProvider MessageProvider { get; private set; }

        public INdFileExplorerAdapter NdFileExplorerAdapter { get; private set; }

        public IReactiveCommand<object> ViewUnloaded { get; private set; }

        public IReactiveCommand<object> ViewLoaded { get; private set; }

        public ProfileTemplatesViewModel ProfileTemplateViewModel { get; private set; }

        public IReactiveCommand<ItemViewModel> SearchCommand { get; private set; }

        public IReactiveCommand<object> TrimFileName { get; set; }

        public string AutomationIdPrefix { get; set; }

        /// <summary>
        /// Example: prefix "Save" gives "SaveContainerSelectionDialogId"; a null prefix gives the
        /// bare suffix.
        /// </summary>
        public string AutomationId
        {
            get
            {
                return (AutomationIdPrefix ?? string.Empty) + "ContainerSelectionDialogId";
            }
        }

        protected IEchoingServiceAdapter EchoingServiceAdapter { get; private set; }

        protected ICabinetManagementAdapter CabinetManagementAdapter { get; private set; }

        protected CabinetInfo CabinetInfo { get; private set; }

        protected bool AllowClosedAttributesSelection { get; set; }

        public bool ShowAcceptButtonTooltip
        {
            get
            {
                return this.showAcceptButtonTooltip;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref this.showAcceptButtonTooltip, value);
            }
        }

        public string AcceptButtonTooltip
        {
            get
            {
                return this.acceptButtonTooltip;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref this.acceptButtonTooltip, value);
            }
        }

        /// <summary>
        /// IDataErrorInfo indexer that returns the message of the first stored validation result
        /// whose Key equals the column name, or an empty string. Location and size errors below are
        /// added with the key nameof(FileName), so they surface on the FileName column.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                this.Error = string.Empty;
                if (fileNameAndSelectedLocationValidationResults != null)
                {
                    ValidationResult column = this.fileNameAndSelectedLocationValidationResults.FirstOrDefault(i => i.Key.Equals(columnName));
                    if (column != null)
                    {
                        this.Error = column.Message;
                    }
                }

                return this.Error;
            }
        }

        protected BaseContainerSelectionDialogViewModel(
            IEchoingServiceAdapter adapter,
            ICabinetManagementAdapter cabinetManagementAdapter,
            IExceptionLogger exceptionLogger,
            ViewModelFactory viewModelFactory,
            NavigationTreeViewModel navigationTreeViewModel,
            IMessageProvider messageProvider,
            INdFileExplorerAdapter ndFileExplorerAdapter,
            SearchViewModel searchViewModel,
            IDialogFactory dialogFactory,
            IInjectionContainer container,
            ISearchNodeHelper searchNodeHelper,
            INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter,
            IPromptIfEmptyHelper promptIfEmptyHelper,
            IFileNameValidator fileNameValidator,
            IRepositoryOptionsHelper repositoryOptionsHelper)
        {
            this.navigationTreeViewModel = navigationTreeViewModel;
            this.viewModelFactory = viewModelFactory;
            this.container = container;
            this.searchNodeHelper = searchNodeHelper;
            this.ndProfileAttributesGroupAdapter = ndProfileAttributesGroupAdapter;
            this.promptIfEmptyHelper = promptIfEmptyHelper;
            this.fileNameValidator = fileNameValidator;
            this.repositoryOptionsHelper = repositoryOptionsHelper;
            this.DialogFactory = dialogFactory;

            // Captions are overridden so the shared search control refers to locations instead of
            // documents.
            this.SearchViewModel = searchViewModel;
            this.SearchViewModel.SearchByIdCaption = Resources.LocationIdCaption;
            this.SearchViewModel.SearchByNameCaption = Resources.LocationNameCaption;

            this.EchoingServiceAdapter = adapter;
            this.NdFileExplorerAdapter = ndFileExplorerAdapter;
            this.Logger = exceptionLogger;
            this.MessageProvider = messageProvider;
            this.CabinetManagementAdapter = cabinetManagementAdapter;

            this.navigationTreeViewModel.ShowBrowseLocal = false;
            this.navigationTreeViewModel.ShowRecentDocuments = false;

            addressBarItems = new List<AddressBarItemViewModel>();
            selectedAddressBarItem = new AddressBarItemViewModel();
            addressBarState = AddressBarStates.StandartMode;

            // Emits the new PopulatedDirectory on every change, including null; used below to
            // reset save-mode validation.
            IObservable<ItemViewModel> selectedDirectoryObservable = this.navigationTreeViewModel
                .ObservableForProperty(viewModel => viewModel.PopulatedDirectory)
                .Select(change => change.Value);

            // CanExecute is recomputed from seven inputs in GetAcceptCommandCanExecuteObserver;
            // DistinctUntilChanged drops repeated values, and results are delivered on the UI
            // thread.
            this.AcceptCommand = ReactiveCommand.Create(this.GetAcceptCommandCanExecuteObserver().DistinctUntilChanged().ObserveOn(RxApp.MainThreadScheduler));
            this.AcceptCommand.SubscribeSafe(
                _ =>
                {
                    // Lookup attributes with typed text that is not yet applied are first resolved
                    // by partial search. OnAcceptCommand is not called on this path; it runs later
                    // from the AreProfileAttributesLoading subscription in
                    // InitializeProfileSubscriptions once resolving finishes.
                    if (ProfileAttributes.NullCheck(i => i.Any(attr => attr.UseLookup && !string.IsNullOrWhiteSpace(attr.AttributeValue) && !attr.IsApplied), false))
                    {
                        try
                        {
                            isPreAcceptLoad = true;
                            foreach (var profileAttribute in this.ProfileAttributes)
                            {
                                if (profileAttribute.UseLookup && !string.IsNullOrWhiteSpace(profileAttribute.AttributeValue) && !profileAttribute.IsApplied)
                                {
                                    var valueToSet = new PretendedAttributeValueToSet()
                                    {
                                        PretendedValue = profileAttribute.AttributeValue,
                                        PartialSearch = true
                                    };
                                    profileAttribute.SetValueCommand.Execute(valueToSet);
                                }
                            }
                        }
                        finally
                        {
                            // Set in finally so the deferred accept stays armed even when one of
                            // the SetValueCommand executions throws.
                            isAllNotAppliedAttributesChecked = true;
                        }
                    }
                    else
                    {
                        if (this.ShowDocumentNameEditor)
                        {
                            // The file name editor loses focus before the subclass handles
                            // acceptance.
                            this.IsFileNameFocused = false;
                        }

                        this.OnAcceptCommand();
                    }
                },
                exceptionLogger)
                .DisposeWith(this);

            // Address bar pipeline. Each non-null selection updates search nodes and the search
            // container, and only containers go on to rebuild the address bar. Switch drops
            // results of selections superseded by a newer one, so fast clicking never shows a
            // stale path.
            this.navigationTreeViewModel.ObservableForProperty(viewModel => viewModel.PopulatedDirectory)
                .Select(change => change.Value)
                .Where(selectedDirectory => selectedDirectory != null)
                .Do(selectedDirectory =>
                {
                    this.searchNodeHelper.UpdateSearchNodes(selectedDirectory);
                    this.SearchViewModel.InitializeSearchContainer(selectedDirectory);
                })
                .Where(value => value.NullCheck(selectedDirectory => selectedDirectory.IsContainer))
                .Do(_ =>
                {
                    // Search stays disabled until the UI callback below finishes, whether it
                    // succeeds or fails.
                    this.AddressBarState = AddressBarStates.Loading;
                    this.IsSearchEnabled = false;
                })
                .Select<ItemViewModel, IObservable<AddressBarLoadingResult>>(selectedDirectory =>
                    Observable.Start(() => new AddressBarLoadingResult
                        {
                            AddressBarItems = PathGeneratorHelper.GetCurrentElementLocation(selectedDirectory.GetParentLine(),
                                this.navigationTreeViewModel,
                                this.NdFileExplorerAdapter,
                                null),
                            SelectedItemViewModel = selectedDirectory
                        }).Catch(
                    (Exception e) => Observable.Return(new AddressBarLoadingResult()
                    {
                        Exception = e,
                        SelectedItemViewModel = selectedDirectory
                    })))
                .Switch()
                .Select<AddressBarLoadingResult, IObservable<AddressBarLoadingResult>>(loadingResult =>
                    Observable.Start(() => loadingResult.Exception != null ? new AddressBarLoadingResult()
                    {
                        Exception = loadingResult.Exception,
                        SelectedItemViewModel = loadingResult.SelectedItemViewModel,
                        CabinetInfo = loadingResult.SelectedItemViewModel.Model != null ? this.NdFileExplorerAdapter.GetItemCabinet(loadingResult.SelectedItemViewModel.Model).ToResultOrException() : null
                    } : loadingResult).Catch(
                (Exception e) => Observable.Return(new AddressBarLoadingResult()
                {
                    Exception = e,
                    SelectedItemViewModel = loadingResult.SelectedItemViewModel
                })))
                .Switch()
                .SubscribeUISafe(
                    loadingResult =>
                    {
                        // finally re-enables search on every outcome, including exceptions from
                        // the search container calls.
                        try
                        {
                            //here we have to check CabinetInfo and SelectedItemViewModel for nulls separately because one has to initialize search container right away to allow search while the other can be null 
                            if (loadingResult.Exception != null)
                            {
                                this.AddressBarState = AddressBarStates.Error;
                                exceptionLogger.Log(loadingResult.Exception, true);
                                // On error the search container is initialized only when a cabinet
                                // was found or the selection is itself a search node; otherwise
                                // search keeps its earlier scope.
                                if (loadingResult.CabinetInfo != null || loadingResult.SelectedItemViewModel is SearchItemViewModel)
                                {
                                    this.SearchViewModel.InitializeSearchContainer(loadingResult.CabinetInfo,
                                        loadingResult.SelectedItemViewModel);
                                }
                            }
                            else
                            {
                                this.AddressBarState = AddressBarStates.StandartMode;
                                this.AddressBarItems = loadingResult.AddressBarItems;
                                // When the selection has no parent cabinet, the search container
                                // is built from the address bar items instead.
                                if (loadingResult.SelectedItemViewModel.GetParentCabinet() == null)
                                {
                                    this.SearchViewModel.InitializeSearchContainer(loadingResult.AddressBarItems,
                                        loadingResult.SelectedItemViewModel);
                                }
                            }
                        }
                        finally
                        {
                            this.IsSearchEnabled = true;
                        }
                    },
                    exceptionLogger)
                .DisposeWith(this);

            // Only bar items that have a Child react. An NdPathItem tag triggers navigation by its
            // id path; any other tag is cast to an ItemViewModel and becomes PopulatedDirectory,
            // which feeds back into the address bar pipeline above.
            this.ObservableForProperty(vm => vm.SelectedBarItem)
                .Where(change => change.Value != null && change.Value.Child != null)
                .SubscribeUISafe(
                    _ =>
                    {
                        try
                        {
                            if (this.selectedAddressBarItem.Tag is NdPathItem)
                            {
                                var path = this.selectedAddressBarItem.GetIdsPath();
                                this.NavigationTreeViewModel.Navigate(path);
                                // Loading is shown until the navigation changes PopulatedDirectory
                                // and the pipeline reports its result.
                                this.AddressBarState = AddressBarStates.Loading;
                            }
                            else
                            {
                                this.NavigationTreeViewModel.PopulatedDirectory = (ItemViewModel)selectedAddressBarItem.Tag;
                            }
                        }
                        catch (Exception e)
                        {
                            // A failed navigation, or a tag that is neither type and fails the
                            // cast, leaves the bar in the Error state.
                            this.AddressBarState = AddressBarStates.Error;
                            exceptionLogger.Log(e, true);
                        }
                    },
                    exceptionLogger)
                .DisposeWith(this);

            // recentProfileTemplate is still null at this point; SetMetadata assigns
            // RecentProfileTemplate once a cabinet is loaded.
            this.ProfileTemplateViewModel = new ProfileTemplatesViewModel(cabinetManagementAdapter, exceptionLogger, recentProfileTemplate);
            this.ProfileTemplateViewModel.ObservableForProperty(vm => vm.SelectedProfileTemplate)
                .SubscribeUISafe(template => this.SelectedProfileTemplate = template.Value, Logger)
                .DisposeWith(this);
            this.ProfileTemplateViewModel.DisposeWith(this);

            // WhenAnyValue also emits the current value, so the templates panel starts in step
            // with the attributes panel.
            this.WhenAnyValue(vm => vm.ShowProfileAttributes)
                .SubscribeUISafe(_ => this.ProfileTemplateViewModel.ShowProfileTemplates = ShowProfileAttributes, exceptionLogger)
                .DisposeWith(this);

            // Splitter position and search criteria are saved under the base class name, so all
            // derived dialogs share one stored record.
            this.ViewUnloaded = ReactiveCommand.Create().OnExecuteCompleted(
                _ =>
                {
                    DialogVisualParameters.AddressBarSearchSplitterPosition = this.AddressBarSearchSplitterPosition.Value;
                    DialogVisualParameters.SearchCriteria = (int)this.SearchViewModel.SelectedSearchCriteria;
                    ndFileExplorerAdapter.SaveDialogViewProperties(typeof(BaseContainerSelectionDialogViewModel).Name, DialogVisualParameters);

                    navigationTreeViewModel.UnregisterUserErrorHandler();
                }).DisposeWith(this);

            this.ViewLoaded = ReactiveCommand.Create().OnExecuteCompleted(
                _ =>
                {
                    // The subclass content loads first, then grouping support is read for later
                    // SetMetadata calls.
                    this.LoadDialogContent();
                    this.showGroupedAttributes = this.ndProfileAttributesGroupAdapter.IsProfileGroupsConfigured();
                }).DisposeWith(this);

            // Must follow the assignment of SearchViewModel, because it sets that view model's
            // search criteria.
            this.InitializeVisualParameters();

            this.TrimFileName = ReactiveCommand.Create();
            this.TrimFileName.SubscribeUISafe(_ => this.FileName = this.FileName.Trim(), exceptionLogger)
                .DisposeWith(this);

            // Enabled only while the search text is non-blank; executing navigates asynchronously
            // to the search container, and the resulting item is handed to OnSearch.
            this.SearchCommand = ReactiveCommand.CreateAsyncTask(this.WhenAny(x => x.SearchViewModel.SearchText, searchText => !string.IsNullOrWhiteSpace(searchText.Value)),
                    async _ => await this.navigationTreeViewModel.NavigateToSearchContainer(this.SearchViewModel.SearchContainer));
            // The subscription ends when ViewUnloaded first executes, and the text is checked
            // again because it may have been cleared while navigation ran.
            this.SearchCommand
                .TakeUntil(this.ViewUnloaded)
                .Where(_ => !string.IsNullOrWhiteSpace(this.SearchViewModel.SearchText))
                .SubscribeUISafe(
                    searchContainer => this.OnSearch(searchContainer, this.SearchViewModel.GetSearchRequest()),
                    exceptionLogger)
                .DisposeWith(this);

            // Once a search node's children list has been expanded, the helper decides whether to
            // show the no-results dialog.
            this.navigationTreeViewModel.ObservableForProperty(viewModel => viewModel.PopulatedDirectory.WasChildrenListExpanded)
                .Where(change => this.navigationTreeViewModel.PopulatedDirectory is SearchItemViewModel && change.Value)
                .SubscribeUISafe(
                    _ => this.ShowSearchResultMessageIfNeeded(this.searchNodeHelper.LastSearchNode),
                    exceptionLogger);

            // In save mode a new location discards old validation results; raising change with an
            // empty name makes bindings re-query every property, so shown errors disappear.
            selectedDirectoryObservable
                .Where(_ => this.IsSaveMode)
                .SubscribeUISafe(
                    _ =>
                    {
                        this.fileNameAndSelectedLocationValidationResults = null;
                        this.RaisePropertyChanged(string.Empty);
                    },
                    exceptionLogger)
                .DisposeWith(this);

            // After the first validation, each FileName edit revalidates both name and location so
            // errors update while typing.
            this.ObservableForProperty(viewModel => viewModel.FileName)
                .Where(_ => this.IsSaveMode && this.ShowDocumentNameEditor && this.fileNameAndSelectedLocationValidationResults != null)
                .SubscribeUISafe(_ =>
                {
                    this.ValidateFileNameAndSelectedLocation();
                    this.RaisePropertyChanged(nameof(FileName));
                }, exceptionLogger)
                .DisposeWith(this);

            navigationTreeViewModel.DisposeWith(this);
        }

        protected abstract void LoadDialogContent();

        protected abstract void OnAcceptCommand();

        /// <summary>
        /// Called by subclasses to configure the dialog. Title and caption are stored in fields
        /// without change notification, unlike the two flags.
        /// </summary>
        protected void InitializeVisualParameters(string dialogTitle, string selectButtonCaption, bool isSaveMode, bool showDocumentNameEditor)
        {
            this.dialogTitle = dialogTitle;
            this.selectButtonCaption = selectButtonCaption;
            this.IsSaveMode = isSaveMode;
            this.ShowDocumentNameEditor = showDocumentNameEditor;
        }

        protected void SetFilesData(Dictionary<string, long> filesData)
        {
            // A copy is kept, so later changes to the caller's dictionary do not affect size
            // validation.
            this.filesData = filesData.ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        /// <summary>
        /// useDefaultEmailProfile makes LoadingMetadata ask for email profile attributes instead of
        /// the location's normal profile.
        /// </summary>
        protected void InitializeMetaDataParameters(NdDirectoryMetadata initialMetaData, bool useOnlyOnViewLoading, bool useDefaultEmailProfile = false)
        {
            this.initialMetaData = initialMetaData;
            this.useOnlyOnViewLoading = useOnlyOnViewLoading;
            this.useDefaultEmailProfile = useDefaultEmailProfile;
        }

        /// <summary>
        /// Must be called by subclasses that show profile attributes. Each PopulatedDirectory
        /// change runs RunLoadingProcess on the thread pool through an async command whose result
        /// is the metadata subscription.
        /// </summary>
        protected void InitializeProfileSubscriptions()
        {
            IReactiveCommand<IDisposable> locationProfileLoading = ReactiveCommand.CreateAsyncTask(itemViewModel => Task.Run(() => this.RunLoadingProcess((ItemViewModel)itemViewModel)));
            IObservable<ItemViewModel> selectedDirectoryObservable = this.navigationTreeViewModel.ObservableForProperty(viewModel => viewModel.PopulatedDirectory)
                .Select(change => change.Value);
            ProfileTemplatesAwareViewModelExtensions.InitializeSelectedProfileTemplateSubscription(this);
            this.WhenAnyValue(vm => vm.AreProfileAttributesLoading)
                .SubscribeUISafe(
                    loading =>
                    {
                        // A bunch load ending clears the template selection and revalidates
                        // without the prompt-if-empty dialog.
                        if (this.IsBunchLoad && !loading)
                        {
                            this.ProfileTemplateViewModel.SelectedProfileTemplate = null;
                            this.IsBunchLoad = false;
                            this.ValidateProfileAttributes(true);
                        }
                        else if (this.isAllNotAppliedAttributesChecked && this.isPreAcceptLoad && !loading)
                        {
                            this.isAllNotAppliedAttributesChecked = false;
                            this.isPreAcceptLoad = false;
                            this.OnAcceptCommand();
                        }
                    }, Logger);

            selectedDirectoryObservable.InvokeCommand(locationProfileLoading);
        }

        /// <summary>
        /// Non-short-circuit &amp; runs both validations, so attribute errors are marked even when
        /// the name or location is already invalid. ValidateProfileAttributes can prompt the user.
        /// </summary>
        protected bool Validate()
        {
            return this.ValidateFileNameAndSelectedLocation() & this.ValidateProfileAttributes();
        }

        /// <summary>
        /// File name and location errors take priority: the name editor is focused if shown,
        /// otherwise the first message is shown as an error. Only with none of those is focus moved
        /// to the first invalid profile attribute.
        /// </summary>
        protected void SetFocusToFirstInvalidFiled()
        {
            if (this.fileNameAndSelectedLocationValidationResults?.Any() == true)
            {
                if (ShowDocumentNameEditor)
                {
                    IsFileNameFocused = true;
                }
                else
                {
                    this.MessageProvider.ShowError(this.fileNameAndSelectedLocationValidationResults.First().Message);
                }
            }
            else
            {
                ProfileAttributesHelper.SetFocusToFirstInvalidProfile(this.ProfileAttributes);
            }
        }

        /// <summary>
        /// Turns on error display for every attribute and reports false if any is invalid. The
        /// prompt-if-empty check runs only when all attributes are valid and not suppressed, and a
        /// null answer from it counts as false.
        /// </summary>
        private bool ValidateProfileAttributes(bool suppressPromptIfEmpty = false)
        {
            bool hasInvalidAttributes = false;

            this.ProfileAttributes.NullCheck(
                attributes =>
                {
                    foreach (var profileAttr in attributes)
                    {
                        profileAttr.DisplayErrors = true;
                        if (!profileAttr.IsValid)
                        {
                            hasInvalidAttributes = true;
                        }
                    }

                });

            if (!suppressPromptIfEmpty)
            {
                return !hasInvalidAttributes && promptIfEmptyHelper.CheckAndPrompt(ProfileAttributes?.Select(attribute => attribute.Model)).GetValueOrDefault();
            }
            else
            {
                return !hasInvalidAttributes;
            }
        }

        private bool ValidateFileNameAndSelectedLocation()
        {
            // Outside save mode, name and location are not checked and stored results are left
            // untouched.
            if (!this.IsSaveMode)
            {
                return true;
            }

            // A fresh result set on every run, so fixed errors vanish; the FileName change raised
            // below makes the view re-query the indexer.
            this.fileNameAndSelectedLocationValidationResults = new ValidationResults();

            if (ShowDocumentNameEditor)
            {
                this.ValidateFileName(this.fileNameAndSelectedLocationValidationResults);
            }

            this.ValidateSelectedLocation(this.fileNameAndSelectedLocationValidationResults);
            this.RaisePropertyChanged(nameof(FileName));
            return !this.fileNameAndSelectedLocationValidationResults.Any();
        }

        private void ValidateFileName(ValidationResults validationResults)
        {
            validationResults.AddAllResults(this.fileNameValidator.ValidateFileName(this, this.FileName));
        }

        /// <summary>
        /// Size limits are checked first, and a size failure stops the location checks, so at most
        /// one kind of location error is added.
        /// </summary>
        private void ValidateSelectedLocation(ValidationResults validationResults)
        {
            StorageItemInfo itemInfo = this.NavigationTreeViewModel.PopulatedDirectory.NullCheck(i => i.Model, null);

            if (!ValidateSizeLimits(validationResults))
            {
                return;
            }

            if (itemInfo.NullCheck(i => i.ItemType != StorageItemType.Email, false))
            {
                if (this.CabinetMetadata.NullCheck(i => i.ForceFoldering, false))
                {
                    validationResults.AddResult(new ValidationResult(Common.Contracts.Properties.Resources.InvalidFileCabinet, this, nameof(FileName), null, null));
                    return;
                }
            }

            // The default true makes an empty selection invalid; any item type outside the listed
            // containers, such as a smart folder, also adds InvalidFileDirectory.
            if (itemInfo.NullCheck(
                    i => i.ItemType != StorageItemType.Cabinet &&
                    i.ItemType != StorageItemType.Folder &&
                    i.ItemType != StorageItemType.Email &&
                    i.ItemType != StorageItemType.FastFolder &&
                    i.ItemType != StorageItemType.Workspace &&
                    i.ItemType != StorageItemType.WorkspacesFolder,
                true))
            {
                validationResults.AddResult(new ValidationResult(Common.Properties.Resources.InvalidFileDirectory, this, nameof(FileName), null, null));
            }
        }

        /// <summary>
        /// Each file's size is checked against the current cabinetId. A violation can be resolved
        /// by the subclass hook. Otherwise an error is added, and with no name editor and no
        /// earlier prompt a message box reports counts, such as 2 of 5 files too big.
        /// </summary>
        private bool ValidateSizeLimits(ValidationResults validationResults)
        {
            var invalidFiles = filesData?.Where(pair => repositoryOptionsHelper.CheckUploadAllowedByCabinet(cabinetId, pair.Value) == UploadSizeValidationResult.TooBig).ToList();

            if (invalidFiles?.Any() == true)
            {

                if (HandleLocationSizeLimitsViolation(invalidFiles.Select(pair => pair.Key).ToList(), out bool userWasPrompted))
                {
                    return true;
                }

                validationResults.AddResult(new ValidationResult(Common.Contracts.Properties.Resources.FileTooBigForDestinationError, this, nameof(FileName), null, null));
                if (!ShowDocumentNameEditor && !userWasPrompted)
                {
                    DialogFactory.ShowMessageBox(string.Format(Common.Contracts.Properties.Resources.MultipleFilesTooBigForDestinationError, invalidFiles.Count, filesData.Count),
                        Common.Contracts.Properties.Resources.DialogTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Hook for subclasses to resolve size violations, for example by prompting; returning true
        /// passes validation. The default handles nothing and prompts no one.
        /// </summary>
        protected virtual bool HandleLocationSizeLimitsViolation(IEnumerable<string> invalidFiles, out bool userWasPrompted)
        {
            userWasPrompted = false;
            return false;
        }

        /// <summary>
        /// Runs on a thread pool thread. A selectable item starts metadata loading and the
        /// subscription is returned; anything else hides the attributes panel and returns null.
        /// </summary>
        private IDisposable RunLoadingProcess(ItemViewModel selectedDirectory)
        {
            if (selectedDirectory?.IsSelectable == true)
            {
                IsLoading = true;

                return this
                    .LoadingMetadata(selectedDirectory)
                    .Catch<LoadLocationMetadataResult, Exception>(ex =>
                    {
                        IsLoading = false;
                        this.ShowAcceptButtonTooltip = false;
                        this.AcceptButtonTooltip = this.SelectButtonCaption;
                        return Observable.Throw<LoadLocationMetadataResult>(ex);
                    })
                    .SubscribeUISafe(
                        tuple =>
                        {
                            try
                            {
                                ProcessMetadata(tuple);
                            }
                            finally
                            {
                                // finally clears IsLoading even when applying the metadata throws.
                                IsLoading = false;
                            }
                        },
                        this.Logger);
            }

            HideProfileAttributesPanel();
            return null;
        }

        private void HideProfileAttributesPanel()
        {
            ShowProfileAttributes = false;
        }

        /// <summary>
        /// Builds the metadata result on a background scheduler. A NotVisible presence returns an
        /// empty result, which ProcessMetadata turns into a hidden panel. Otherwise the directory's
        /// attributes and cabinet data are loaded, and the caller's initial attributes may replace
        /// them.
        /// </summary>
        private IObservable<LoadLocationMetadataResult> LoadingMetadata(ItemViewModel selectedDirectory)
        {
            return Observable.Start(() =>
            {
                LoadLocationMetadataResult result = null;
                ProfileAttributesPresence cabinetProfileAttributesPresence = GetCabinetProfileAttributesPresence(selectedDirectory);

                if (cabinetProfileAttributesPresence == ProfileAttributesPresence.NotVisible)
                {
                    result = new LoadLocationMetadataResult(null, null, null, null, null, false);
                }
                else
                {
                    NdDirectoryMetadata ndDirectoryMetadata = selectedDirectory.NullCheck(viewModel => this.useDefaultEmailProfile ? this.CabinetManagementAdapter.GetEmailProfileAttributes(viewModel.Model).ToResult() : this.CabinetManagementAdapter.GetProfileAttributes(viewModel.Model).ToResult());
                    List<ProfileAttribute> metadataProfileAttributes = ndDirectoryMetadata.NullCheck(metadata => metadata.ProfileAttributes);

                    // A ReadOnly presence turns off required and prompt-if-empty on every
                    // attribute, so validation never blocks on fields the user cannot edit.
                    if (cabinetProfileAttributesPresence == ProfileAttributesPresence.ReadOnly)
                    {
                        metadataProfileAttributes?.ForEach(attribute =>
                        {
                            attribute.Definition.IsRequired = false;
                            attribute.Definition.PromptIfEmpty = false;
                        });
                    }

                    // Also refreshes the cached cabinet metadata and recent template as a side
                    // effect.
                    var cabinetInfoMetaTuple = this.GetCabinetMetadata(ndDirectoryMetadata.NullCheck(metadata => metadata.CabinetId));

                    List<ProfileAttribute> desirableAttributes = null;
                    bool? useReadOnlyAttributes = null;
                    // Initial attributes apply only when they come from the same cabinet as the
                    // selection and the helper allows their read-only values, given whether the
                    // user administers the cabinet. Clones are used so edits leave the initial
                    // data unchanged.
                    if (initialMetaData.NullCheck(i => i.CabinetId == ndDirectoryMetadata.NullCheck(j => j.CabinetId)))
                    {
                        if (ProfileAttributesHelper.CheckReadOnlyAttributesCanBeChanged(this.initialMetaData.ProfileAttributes,
                            metadataProfileAttributes,
                            cabinetInfoMetaTuple.Item1?.IsUserCabinetAdmin == true))
                        {
                            useReadOnlyAttributes = true;
                            desirableAttributes = this.initialMetaData.ProfileAttributes.Select(i => i.Clone()).Cast<ProfileAttribute>().ToList();
                            if (this.useOnlyOnViewLoading)
                            {
                                this.initialMetaData = null;
                            }
                        }
                        else
                        {
                            desirableAttributes = metadataProfileAttributes;
                        }
                    }
                    else
                    {
                        desirableAttributes = metadataProfileAttributes;
                    }

                    // With initial attributes the result has no profile templates and no default
                    // template; otherwise the helper builds the result with the cabinet's default
                    // profile.
                    result = useReadOnlyAttributes == true
                        ? new LoadLocationMetadataResult(cabinetInfoMetaTuple.Item1, cabinetInfoMetaTuple.Item2, null, desirableAttributes, null, this.CheckFilingToClosedAttributesAllowed(cabinetInfoMetaTuple.Item1))
                        : LocationMetadataLoadingHelper.BuildLoadLocationMetadataResultWithDefaultProfile(cabinetInfoMetaTuple.Item1, cabinetInfoMetaTuple.Item2, null, desirableAttributes, this.CabinetManagementAdapter, Logger, this.CheckFilingToClosedAttributesAllowed(cabinetInfoMetaTuple.Item1));
                }
                return result;
            });
        }

        private bool CheckFilingToClosedAttributesAllowed(CabinetInfo cabinetInfo)
        {
            // The subclass flag allows closed attributes outright; otherwise the helper decides
            // per cabinet.
            return this.AllowClosedAttributesSelection || LocationMetadataLoadingHelper.CheckFilingToClosedAttributesAllowed(cabinetInfo, this.EchoingServiceAdapter);
        }

        private void ProcessMetadata(LoadLocationMetadataResult loadLocationMetadataResult)
        {
            this.SetMetadata(loadLocationMetadataResult);

            // The panel is shown only when a cabinet was resolved and it has at least one
            // attribute; an empty NotVisible result hides it.
            this.ShowProfileAttributes = loadLocationMetadataResult.LocationCabinetInfo != null &&
                                         loadLocationMetadataResult.LocationProfile.NullCheck(i => i.Any());
        }

        private void SetMetadata(LoadLocationMetadataResult loadLocationMetadataResults)
        {
            // cabinetMetadata was cached by GetCabinetMetadata during loading, so cabinet data
            // here reflects the last loaded location.
            this.cabinetId = this.cabinetMetadata?.Id;
            if (this.cabinetId != null)
            {
                this.CabinetInfo = loadLocationMetadataResults?.LocationCabinetInfo;

                this.ProfileTemplateViewModel.RecentProfileTemplate = this.recentProfileTemplate;
                this.ProfileTemplateViewModel.InitializeProfileTemplates(cabinetId, loadLocationMetadataResults.ProfileTemplates);

                // Selecting a workspace in a cabinet that forbids filing to workspaces shows an
                // explaining tooltip on the accept button.
                if (this.NavigationTreeViewModel?.PopulatedDirectory?.Model?.ItemType == StorageItemType.Workspace)
                {
                    if (this.CabinetMetadata?.AllowFileInWorkspaces == false)
                    {
                        this.AcceptButtonTooltip = Common.Contracts.Properties.Resources.FilingToWorkspaceIsNotAllowed;
                        this.ShowAcceptButtonTooltip = true;
                    }
                }
            }

            // Reference comparison: attribute view models are rebuilt only when a different list
            // arrives, so reloading the same list keeps the user's entered values.
            if (this.AttributesData != loadLocationMetadataResults?.LocationProfile)
            {
                this.AttributesData = loadLocationMetadataResults.LocationProfile;
                if (loadLocationMetadataResults.LocationProfile != null)
                {
                    var profileAttributes = loadLocationMetadataResults.LocationProfile.ConvertAll(
                        a => this.viewModelFactory.CreateProfileAttributeViewModel(a, false, true, true, loadLocationMetadataResults.AllowClosedAttributes));

                    ProfileAttributesHelper.ResolveLinkedAttributes(profileAttributes);
                    // Groups are fetched only when grouping is configured and there is at least
                    // one attribute; otherwise the list is ungrouped.
                    CabinetGroups attrGroups = this.showGroupedAttributes && loadLocationMetadataResults.LocationProfile.Any()
                        ? ndProfileAttributesGroupAdapter.GetGroups(loadLocationMetadataResults.LocationCabinetInfo.Id, loadLocationMetadataResults.LocationProfile.Select(i => i.Id).ToList())
                        : null;
                    // The user counts as document administrator when the document info says so or
                    // the document is new.
                    this.SetProfileAttributes(new ProfileAttributesReactiveList(profileAttributes, attrGroups), this.cabinetId, loadLocationMetadataResults?.DocumentInfo?.HasAdminPermision == true || this.IsNewDocument, this.IsNewDocument);

                    if (this.navigationTreeViewModel.PopulatedDirectory != null)
                    {
                        this.DisableWorkspaceBasedProfileAttributes(this.NavigationTreeViewModel.PopulatedDirectory.Model.ItemType, loadLocationMetadataResults.LocationCabinetInfo.WorkspaceAttributeId);
                        this.DisableReadOnlyAttributes(this.CabinetInfo?.IsUserCabinetAdmin == true);
                    }
                }
                else
                {
                    this.SetProfileAttributes(null, null, false, false);
                }
            }

            // The default template is applied after the attribute list is in place, so it fills
            // the current view models.
            this.ApplyProfileTemplate(loadLocationMetadataResults.DefaultProfileTemplate);

            // Errors are hidden again so a freshly loaded or templated list shows no errors until
            // the next validation.
            this.ProfileAttributes.NullCheck(
                viewModels =>
                {
                    foreach (ProfileAttributeViewModel viewModel in viewModels)
                    {
                        viewModel.DisplayErrors = false;
                    }
                });
        }

        /// <summary>
        /// Reuses cached info and metadata when the id matches the cached cabinet; otherwise
        /// fetches from the cabinet management adapter. Any non-null metadata replaces the cache
        /// and reloads the recent template, all on the loading thread.
        /// </summary>
        private Tuple<CabinetInfo, CabinetMetadata> GetCabinetMetadata(string cabinetId)
        {
            var cabinetMetadata = this.CabinetMetadata.NullCheck(cc => cc.Id);
            CabinetInfo cabinetInfo = cabinetMetadata == cabinetId && this.CabinetInfo != null
                ? this.CabinetInfo
                : cabinetId.NullCheck(id => this.CabinetManagementAdapter.GetCabinetInfo(id).ToResult());

            CabinetMetadata metadata = cabinetMetadata == cabinetId && this.CabinetMetadata != null
                ? this.CabinetMetadata
                : cabinetId.NullCheck(id => new CabinetMetadata(this.CabinetManagementAdapter.GetShortCabinetMetadata(id).ToResult()));

            if (metadata != null)
            {
                this.cabinetMetadata = metadata;
                this.recentProfileTemplate = this.EchoingServiceAdapter.GetRecentProfileTemplate(metadata.Id);
            }

            return new Tuple<CabinetInfo, CabinetMetadata>(cabinetInfo, metadata);
        }

        private void InitializeVisualParameters()
        {
            // Stored parameters are shared under the base class name; with none stored, the
            // select-location defaults are used.
            DialogVisualParameters = this.NdFileExplorerAdapter.LoadDialogViewProperties(typeof(BaseContainerSelectionDialogViewModel).Name) ?? DialogVisualParameters.SelectLocationDialogDefault;
            this.SearchViewModel.SelectedSearchCriteria = (SearchCriteria)DialogVisualParameters.SearchCriteria;
            this.AddressBarSearchSplitterPosition = new GridLength(DialogVisualParameters.AddressBarSearchSplitterPosition);
        }

        /// <summary>
        /// The container counts as ready only when nothing is loading, an item is selected, and it
        /// is not a RenviDex virtual container.
        /// </summary>
        private bool CheckIsContainerReady(bool isFormLoading, ItemViewModel selectedItem)
        {
            if (isFormLoading)
            {
                return false;
            }

            if (selectedItem == null)
            {
                return false;
            }

            return !selectedItem.IsRenviDexVirtualContainer;
        }

        /// <summary>
        /// Accept is enabled only for a ready, allowed and selectable container. In save mode
        /// emails and smart folders are rejected, workspaces need AllowFileInWorkspaces not false,
        /// and a shown name editor needs a non-blank name. cabinetMetadata is not observed, so only
        /// changes to the seven inputs recompute this.
        /// </summary>
        private IObservable<bool> GetAcceptCommandCanExecuteObserver()
        {
            return this.WhenAny(
                x => x.AreProfileAttributesLoading,
                x => x.IsLoading,
                x => x.NavigationTreeViewModel.PopulatedDirectory,
                x => x.IsSaveMode,
                x => x.ShowDocumentNameEditor,
                x => x.FileName,
                x => x.ForbiddenContainerTypes,
                (areProfileAttributesLoading, isLoading, selectedItem, isSaveMode, showDocumentNameEditor, fileName, forbiddenContainerTypes) =>
                {
                    var itemType = selectedItem.Value?.Model?.ItemType;

                    bool canAcceptValidSaveDialog = true;
                    if (isSaveMode.Value)
                    {
                        canAcceptValidSaveDialog = itemType != StorageItemType.Email &&
                                                   itemType != StorageItemType.SmartFolder &&
                                                   (itemType != StorageItemType.Workspace ||
                                                    this.cabinetMetadata?.AllowFileInWorkspaces != false) &&
                                                   (!showDocumentNameEditor.Value || !string.IsNullOrWhiteSpace(fileName.Value));
                    }

                    // True when the type is not forbidden. Example: with ForbiddenContainerTypes
                    // of Cabinet, selecting a cabinet gives false; a null list allows every type;
                    // no selected item gives false.
                    bool isRestrictedContainerSelected = itemType != null &&
                                                         forbiddenContainerTypes.Value?.Contains(itemType.Value) != true;

                    var isFormLoading = isLoading.Value || areProfileAttributesLoading.Value;
                    return this.CheckIsContainerReady(isFormLoading, selectedItem.Value) &&
                           canAcceptValidSaveDialog &&
                           isRestrictedContainerSelected &&
                           (selectedItem?.Value?.IsSelectable != false);
                });
        }

        private void ShowSearchResultMessageIfNeeded(SearchItemViewModel searchItemViewModel)
        {
            // The helper gets whether the current search node has no children, plus a callback
            // that shows the no-location dialog with the search's id.
            searchItemViewModel.ShowSearchResultMessageIfNeeded(!this.navigationTreeViewModel.PopulatedDirectory.Children.Any(),
                () =>
                {
                    var viewModel = this.container.Resolve<DirectoryContentIsNotAvailableDialogViewModel>();
                    viewModel.BuildPanelContent(Resources.SearchNoLocationMessage,
                        "pack://application:,,,/ZentaNor;component/Images/DirectoryContentIsNotAvailableImages/NoLocation.png",
                        this.SearchViewModel.GetSearchId(searchItemViewModel));
                    DialogFactory.ShowDialog<DirectoryContentIsNotAvailableDialog>(viewModel, false);
                });
        }

        /// <summary>
        /// A null container means there is no cabinet to search and is reported to the user; a null
        /// request is ignored. Otherwise a search node is reused or created, filled with the
        /// request and made the PopulatedDirectory, which feeds it back through the directory
        /// pipelines.
        /// </summary>
        private void OnSearch(ItemViewModel searchContainer, SearchRequest searchRequest)
        {
            if (searchContainer == null)
            {
                this.MessageProvider.ShowInformation(Resources.NoCabinetSearchError, false);
                return;
            };

            if (searchRequest == null)
            {
                return;
            }

            var searchNode = this.searchNodeHelper.GetOrCreateSearchNode();
            this.SearchViewModel.UpdateSearchParameters(searchNode, searchRequest);
            this.searchNodeHelper.ProcessNewSearchNode(searchContainer, searchNode, this.SearchViewModel.SearchContainer);

            this.NavigationTreeViewModel.PopulatedDirectory = searchNode;
            searchNode.IsExpanded = true;
        }

        /// <summary>
        /// Replaces the attribute list, updates the helper's rules for which attributes are treated
        /// as required, and notifies the view. A null list clears the panel's content.
        /// </summary>
        public void SetProfileAttributes(ProfileAttributesReactiveList attributesList, string cabinetId, bool isDocumentAdministrator, bool isNewDocument)
        {
            this.profileAttributes = attributesList;

            this.promptIfEmptyHelper.UpdateTreatAsRequired(attributesList?.Select(attribute => attribute.Model), cabinetId, isDocumentAdministrator, isNewDocument);

            this.RaisePropertyChanged(model => model.ProfileAttributes);
        }

        /// <summary>
        /// Matches the selected cabinet id case-insensitively against CabinetsToShow; with no match
        /// or no list, the enum's default value is returned.
        /// </summary>
        private ProfileAttributesPresence GetCabinetProfileAttributesPresence(ItemViewModel selectedDirectory)
        {
            var parentCabinetId = GetSelectedCabinetId(selectedDirectory);
            var cabinetDisplaySettings = CabinetsToShow?.FirstOrDefault(i => string.Equals(i.Id, parentCabinetId, StringComparison.OrdinalIgnoreCase));

            if (cabinetDisplaySettings == null)
            {
                return default(ProfileAttributesPresence);
            }

            return cabinetDisplaySettings.ProfileAttributesPresence;
        }

        /// <summary>
        /// Uses the item's parent cabinet id. Without one it asks the adapter for the owner cabinet
        /// of the current PopulatedDirectory, not of the passed item, and returns an empty string
        /// when nothing is selected.
        /// </summary>
        protected string GetSelectedCabinetId(ItemViewModel selectedDirectory)
        {
            var parentCabinet = selectedDirectory?.GetParentCabinet();

            if (parentCabinet == null)
            {
                var model = this.NavigationTreeViewModel.PopulatedDirectory?.Model;
                if (model != null)
                {
                    return CabinetManagementAdapter.GetItemInfo(model.Id, model.ItemType).Result?.OwnerInfo.Cabinet;
                }
                else
                {
                    return string.Empty;
                }
            }

            return parentCabinet.Id;
        }

        /// <summary>
        /// Builds a template from the raw AttributesData list and saves it as the recent template
        /// of the current cabinet, which GetCabinetMetadata reads back on the next load.
        /// </summary>
        protected void UpdateRecentProfileTemplate()
        {
            var recentTemplate = ProfileAttributesHelper.CreateProfileTemplateFromAttributes(AttributesData);
            recentTemplate.Name = Common.Properties.Resources.RecentProfileTemplateName;

            this.EchoingServiceAdapter.SaveRecentProfileTemplate(recentTemplate, this.CabinetMetadata.Id);
        }

        /// <summary>
        /// It may be required to close dialog using Alt+F4 or Esc keys. Normally dialog should be closed by user action (Accept/Reject buttons)
        /// or by other operation if window is not active anymore.
        /// </summary>
        protected void CloseDialogSafe(bool dialogResult)
        {
            // The null-conditional call makes this a no-op when CloseDialogCommand is not set.
            CloseDialogCommand?.Execute(dialogResult);
        }
    }
}
