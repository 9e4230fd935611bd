/*
 * Drives the advanced search dialog for a cabinet, folder or other container: it works out the
 * search scope and title, loads the cabinet's profile attributes and optional flex store locations
 * in the background, and passes criteria to an AdvancedSearchParametersViewModel that holds the
 * actual fields. Initialize must run before InitializeCabinetInfoAndLoadData, because it builds
 * that parameters view model, SearchCommand and every reactive subscription that the loading code
 * reads. Criteria are saved under the container or cabinet id when a search runs and are read back
 * under the same id, so they can be reapplied later. IsLoading is the shared busy flag: while it
 * is set, SearchCriteriaWereFilled stays false and scope switches are ignored.
 */
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Search;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ChipsComboBoxFilter;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using FileNameInfo = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameInfo;
using SearchRequest = ZentaNor.Client.Common.Contracts.Models.SearchRequest;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class AdvancedSearchDialogViewModel : DialogReactiveObject
    {
        /// <summary>
        /// Upper bound for an explicit sub-container list: 20 ids are accepted, 21 or more switch
        /// sub-container search off and show an error.
        /// </summary>
        private const int MAX_NUMBER_OF_SUBCONTAINERS_FOR_SEARCHING = 20;

        private bool isLoading;

        private AdvancedSearchParametersViewModel advancedSearchParameterViewModel;

        private readonly IMessageProvider messageProvider;

        private bool searchCriteriaWereFilled;

        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;

        private readonly IScheduler asyncSchedulerInstance;

        private readonly ICabinetManagementAdapter cabinetManagementAdapter;

        private readonly ViewModelFactory viewModelFactory;

        private readonly IExceptionLogger exceptionLogger;

        /// <summary>
        /// Replaced by Initialize; its IsEmpty flag decides whether the stored criteria are applied
        /// automatically once loading finishes.
        /// </summary>
        private SearchRequest simpleSearchParameters;

        private readonly INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter;

        private AdvancedSearchParameters previousSearchCriteria;

        /// <summary>
        /// Created in InitializeSubscriptions, so PreviousSearchCriteriaExists must not be read
        /// before Initialize has run.
        /// </summary>
        private ObservableAsPropertyHelper<bool> isPreviousSearchCriteriaExistsPropertyHelper;

        private string searchCabinetTitle;

        /// <summary>
        /// Set by InitializeCabinetInfoAndLoadData and replaced by LoadCustomProfileAttributes when
        /// no cabinet id was given; every id used for loading and saving criteria is read from
        /// here.
        /// </summary>
        private SearchContainerInfo searchContainerInfo;

        /// <summary>
        /// Three states: null means not decided yet, true means a title or cabinet was resolved,
        /// false means cabinet loading failed. SearchCommand treats null as executable.
        /// </summary>
        private bool? isLoadedCabinetInfoSuccessfully;

        private bool isContainerSearch;

        private bool isSearchModeSelectorVisible;

        private bool isSearchInSubContainersEnabled;

        private bool isSearchInSubContainersConfigurable;

        private string subContainersLoadingError;

        private bool isLoadPreviousSearchCriteriaVisible;

        private bool showGroupedAttributes;

        private bool isSearchVersionTextVisible;

        private string documentNameCaption;

        private string createdByCaption;

        private string createdDateCaption;

        private string modifiedByCaption;

        private string modifiedDateCaption;

        private bool isSearchByFlexStoreLocationVisible;

        public string DocumentNameCaption
        {
            get
            {
                return documentNameCaption;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref documentNameCaption, value, "DocumentNameCaption");
            }
        }

        public string CreatedByCaption
        {
            get
            {
                return createdByCaption;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref createdByCaption, value, "CreatedByCaption");
            }
        }

        public string CreatedDateCaption
        {
            get
            {
                return createdDateCaption;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref createdDateCaption, value, "CreatedDateCaption");
            }
        }

        public string ModifiedByCaption
        {
            get
            {
                return modifiedByCaption;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref modifiedByCaption, value, "ModifiedByCaption");
            }
        }

        public string ModifiedDateCaption
        {
            get
            {
                return modifiedDateCaption;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref modifiedDateCaption, value, "ModifiedDateCaption");
            }
        }

        public string SearchCabinetTitle
        {
            get
            {
                return searchCabinetTitle;
            }
            private set
            {
                this.RaiseAndSetIfChanged(ref searchCabinetTitle, value, "SearchCabinetTitle");
            }
        }

        public AdvancedSearchParametersViewModel AdvancedSearchParameterViewModel
        {
            get
            {
                return advancedSearchParameterViewModel;
            }
            private set
            {
                this.RaiseAndSetIfChanged(ref advancedSearchParameterViewModel, value, "AdvancedSearchParameterViewModel");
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
                this.RaiseAndSetIfChanged(ref isLoading, value, "IsLoading");
            }
        }

        /// <summary>
        /// Feeds SearchCommand's can-execute stream built in Initialize: null and true allow
        /// searching, and only false blocks it.
        /// </summary>
        public bool? IsLoadedCabinetInfoSuccessfully
        {
            get
            {
                return isLoadedCabinetInfoSuccessfully;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref isLoadedCabinetInfoSuccessfully, value, "IsLoadedCabinetInfoSuccessfully");
            }
        }

        /// <summary>
        /// Computed, not entered by the user: true only while nothing is loading and at least one
        /// search field is filled. OnSearch shows the empty-criteria message when it is false.
        /// </summary>
        public bool SearchCriteriaWereFilled
        {
            get
            {
                return searchCriteriaWereFilled;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref searchCriteriaWereFilled, value, "SearchCriteriaWereFilled");
            }
        }

        public AdvancedSearchParameters PreviousSearchCriteria
        {
            get
            {
                return previousSearchCriteria;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref previousSearchCriteria, value, "PreviousSearchCriteria");
            }
        }

        /// <summary>
        /// True only when PreviousSearchCriteria is non-null and passes AreSearchParametersValid;
        /// it is false until the first value is computed.
        /// </summary>
        public bool PreviousSearchCriteriaExists
        {
            get
            {
                return isPreviousSearchCriteriaExistsPropertyHelper.Value;
            }
        }

        public bool IsLoadPreviousSearchCriteriaVisible
        {
            get
            {
                return isLoadPreviousSearchCriteriaVisible;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref isLoadPreviousSearchCriteriaVisible, value, "IsLoadPreviousSearchCriteriaVisible");
            }
        }

        public bool IsSearchVersionTextVisible
        {
            get
            {
                return isSearchVersionTextVisible;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref isSearchVersionTextVisible, value, "IsSearchVersionTextVisible");
            }
        }

        public bool IsContainerSearch
        {
            get
            {
                return isContainerSearch;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref isContainerSearch, value, "IsContainerSearch");
            }
        }

        public bool IsSearchInSubContainersEnabled
        {
            get
            {
                return isSearchInSubContainersEnabled;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref isSearchInSubContainersEnabled, value, "IsSearchInSubContainersEnabled");
            }
        }

        public bool IsSearchModeSelectorVisible
        {
            get
            {
                return isSearchModeSelectorVisible;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref isSearchModeSelectorVisible, value, "IsSearchModeSelectorVisible");
            }
        }

        public bool IsSearchInSubContainersConfigurable
        {
            get
            {
                return isSearchInSubContainersConfigurable;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref isSearchInSubContainersConfigurable, value, "IsSearchInSubContainersConfigurable");
            }
        }

        public string SubContainersLoadingError
        {
            get
            {
                return subContainersLoadingError;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref subContainersLoadingError, value, "SubContainersLoadingError");
            }
        }

        public bool ShowGroupedAttributes
        {
            get
            {
                return showGroupedAttributes;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref showGroupedAttributes, value, "ShowGroupedAttributes");
            }
        }

        public bool IsSearchByFlexStoreLocationVisible
        {
            get
            {
                return isSearchByFlexStoreLocationVisible;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref isSearchByFlexStoreLocationVisible, value, "IsSearchByFlexStoreLocationVisible");
            }
        }

        public ResizableDialogViewModel ResizableDialogViewModel { get; private set; }

        /// <summary>
        /// Stays null until Initialize runs, because its can-execute stream depends on
        /// IsLoadedCabinetInfoSuccessfully.
        /// </summary>
        public IReactiveCommand<object> SearchCommand { get; private set; }

        public IReactiveCommand<object> ClearCommand { get; private set; }

        public IReactiveCommand<object> ReloadPreviousSearchCriteria { get; private set; }

        public IReactiveCommand<object> ApplyPreviousSearchCriteria { get; private set; }

        public IReactiveCommand<object> EnableSearchingWithSubcontainers { get; private set; }

        /// <summary>
        /// Stores the dependencies, sets the default document captions and creates the plain
        /// commands. SearchCommand, the parameters view model and the subscriptions are created
        /// later by Initialize.
        /// </summary>
        public AdvancedSearchDialogViewModel(IExceptionLogger exceptionLogger, ICabinetManagementAdapter cabinetManagementAdapter, ViewModelFactory viewModelFactory, IMessageProvider messageProvider, INdFileExplorerAdapter ndFileExplorerAdapter, SearchRequest simpleSearchParameters, IScheduler asyncSchedulerInstance, INdProfileAttributesGroupAdapter ndProfileAttributesGroupAdapter, ResizableDialogViewModel resizableDialogViewModel)
        {
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.messageProvider = messageProvider;
            this.asyncSchedulerInstance = asyncSchedulerInstance;
            this.cabinetManagementAdapter = cabinetManagementAdapter;
            this.viewModelFactory = viewModelFactory;
            this.exceptionLogger = exceptionLogger;
            this.simpleSearchParameters = simpleSearchParameters;
            this.ndProfileAttributesGroupAdapter = ndProfileAttributesGroupAdapter;
            ResizableDialogViewModel = resizableDialogViewModel;
            // Passes this view model's runtime type, so derived dialogs are initialised with their
            // own type.
            ResizableDialogViewModel.Initialize(GetType());
            documentNameCaption = Resources.DocumentNameCaption;
            createdByCaption = Resources.CreatedByCaptionWithoutDots;
            createdDateCaption = Resources.CreatedDateCaption;
            modifiedByCaption = Resources.ModifiedByCaptionWithoutDots;
            modifiedDateCaption = Resources.ModifiedDateCaption;
            ClearCommand = ReactiveCommand.Create();
            ReloadPreviousSearchCriteria = ReactiveCommand.Create();
            ApplyPreviousSearchCriteria = ReactiveCommand.Create();
            EnableSearchingWithSubcontainers = ReactiveCommand.Create();
            // Read once here; it decides whether LoadCustomProfileAttributes asks the group
            // adapter for attribute groups.
            ShowGroupedAttributes = ndProfileAttributesGroupAdapter.IsProfileGroupsConfigured();
        }
        /// <summary>
        /// Wires every reactive rule of the dialog. It reads AdvancedSearchParameterViewModel
        /// directly, so Initialize calls it only after that view model exists. WhenAnyValue and
        /// WhenAny emit the current value on subscription, so several handlers below run once at
        /// once with the initial state.
        /// </summary>
        private void InitializeSubscriptions()
        {
            // Recomputes search readiness whenever loading starts or stops or the fields change.
            // For example, while sub-container info loads, IsLoading is true, so
            // SearchCriteriaWereFilled becomes false even with filled fields.
            this.WhenAny((AdvancedSearchDialogViewModel x) => x.IsLoading, (AdvancedSearchDialogViewModel x) => x.AdvancedSearchParameterViewModel.IsFieldsNotEmpty, (isLoading, isAnySearchFieldNotEmpty) => !isLoading.Value && isAnySearchFieldNotEmpty.Value)
                .Subscribe(delegate (bool canExecute)
            {
                SearchCriteriaWereFilled = canExecute;
            }).DisposeWith(this);
            ClearCommand.SubscribeSafe(delegate
            {
                OnClear();
            }, exceptionLogger, null).DisposeWith(this);
            // Handles a switch between container and cabinet-wide search. It is skipped until
            // searchContainerInfo is set and while a load is running, which makes the initial
            // emission during Initialize a no-op.
            this.WhenAnyValue((AdvancedSearchDialogViewModel viewModel) => viewModel.IsContainerSearch).SubscribeSafe(delegate
            {
                if (searchContainerInfo != null && !IsLoading)
                {
                    SetTitle(searchContainerInfo, IsContainerSearch);
                    // Reloads the stored criteria because they are kept under a different id for
                    // each scope.
                    LoadPreviousSearchCriteria();
                    AdvancedSearchParameterViewModel.SetSearchContainer(searchContainerInfo, IsContainerSearch);
                }
            }, exceptionLogger, null).DisposeWith(this);
            // Fills the fields from the stored criteria. Sub-container search is turned on only if
            // the current scope allows it and the stored criteria asked for it.
            ReloadPreviousSearchCriteria.SubscribeUISafe(delegate
            {
                ApplyPreviousSearchCriteriaValue();
                AdvancedSearchParameterViewModel.SearchSubContainers = IsSearchInSubContainersEnabled && PreviousSearchCriteria.SearchSubContainers;
            }, exceptionLogger).DisposeWith(this);
            // Applying stored criteria takes one of two paths. Without sub-containers it applies
            // and closes the dialog at once.
            ApplyPreviousSearchCriteria.Where((object _) => !PreviousSearchCriteria.SearchSubContainers).SubscribeSafe(delegate
            {
                OnApplyPreviousProfile(closeDialogAfterApplying: true);
            }, exceptionLogger, null).DisposeWith(this);
            // With sub-containers, the id list is fetched first; Switch drops the result of an
            // earlier fetch when a newer one starts. The dialog closes only when the fetch
            // produced no error, otherwise the criteria are applied and the dialog stays open with
            // the error shown.
            ApplyPreviousSearchCriteria
                .Where((object _) => PreviousSearchCriteria.SearchSubContainers)
                .Select((object _) => StartSubContainersSearchInfoLoading())
                .Switch().SubscribeUISafe(delegate (OperationResult<SubContainersSearchInfo> subContainersInfoLoadingResult)
            {
                bool subContainersLoaded = HandleSubContainersInfoLoadingResult(subContainersInfoLoadingResult);
                if (subContainersLoaded)
                {
                    AdvancedSearchParameterViewModel.SearchSubContainers = true;
                }
                OnApplyPreviousProfile(subContainersLoaded);
            }, exceptionLogger).DisposeWith(this);
            // Results are delivered on the main thread scheduler, and the initial value is false.
            isPreviousSearchCriteriaExistsPropertyHelper = this.WhenAnyValue((AdvancedSearchDialogViewModel viewModel) => viewModel.PreviousSearchCriteria)
                .Select((AdvancedSearchParameters value) => value != null && AdvancedSearchParameterViewModel.AreSearchParametersValid(value))
                .ToProperty(this, (AdvancedSearchDialogViewModel m) => m.PreviousSearchCriteriaExists, false, RxApp.MainThreadScheduler).DisposeWith(this);
            // The button for loading stored criteria is shown only in container mode, where the
            // mode selector is visible, and only when valid criteria exist.
            this.WhenAny((AdvancedSearchDialogViewModel viewModel) => viewModel.IsSearchModeSelectorVisible, (AdvancedSearchDialogViewModel viewModel) => viewModel.PreviousSearchCriteriaExists, (selectorVisible, criteriaExists) => selectorVisible.Value && criteriaExists.Value)
                .SubscribeUISafe(delegate (bool value)
             {
                 IsLoadPreviousSearchCriteriaVisible = value;
             }, exceptionLogger).DisposeWith(this);
            // Turning sub-container search on fetches the sub-container ids only when no list is
            // held yet; a list fetched before is reused.
            this.WhenAnyValue((AdvancedSearchDialogViewModel viewModel) => viewModel.AdvancedSearchParameterViewModel.SearchSubContainers)
                .Where((bool value) => value && AdvancedSearchParameterViewModel.SubcontainersForSearch == null)
                .Select((bool _) => StartSubContainersSearchInfoLoading())
                .Switch().SubscribeUISafe(delegate (OperationResult<SubContainersSearchInfo> subContainersInfoLoadingResult)
             {
                 HandleSubContainersInfoLoadingResult(subContainersInfoLoadingResult);
             }, exceptionLogger).DisposeWith(this);
            (from value in this.WhenAnyValue((AdvancedSearchDialogViewModel viewModel) => viewModel.AdvancedSearchParameterViewModel.SearchSubContainers)
             where !value
             select value).SubscribeUISafe(delegate
             {
                 AdvancedSearchParameterViewModel.SubcontainersForSearch = null;
             }, exceptionLogger);
            // Each change of scope clears any sub-container error and switches sub-container
            // search off. The option is allowed only in container mode, and
            // InitializeCabinetInfoAndLoadData narrows this further afterwards.
            this.WhenAnyValue((AdvancedSearchDialogViewModel viewModel) => viewModel.IsContainerSearch).SubscribeUISafe(delegate (bool value)
            {
                SubContainersLoadingError = null;
                AdvancedSearchParameterViewModel.SearchSubContainers = false;
                IsSearchInSubContainersEnabled = value;
            }, exceptionLogger).DisposeWith(this);
        }

        /// <summary>
        /// Must be called before InitializeCabinetInfoAndLoadData. It builds SearchCommand, creates
        /// the parameters view model from the simple search request and then subscribes to it.
        /// </summary>
        public virtual void Initialize(SearchRequest searchRequest, bool showExtendedDocumentTypesFilters)
        {
            simpleSearchParameters = searchRequest;
            // The command can run unless cabinet loading has failed: null from the nullable flag
            // is mapped to true.
            SearchCommand = ReactiveCommand.Create(this.WhenAnyValue((AdvancedSearchDialogViewModel vm) => vm.IsLoadedCabinetInfoSuccessfully)
                                                    .Select((bool? value) => value ?? true));
            SearchCommand.SubscribeSafe(delegate
            {
                OnSearch();
            }, exceptionLogger, null).DisposeWith(this);
            AdvancedSearchParameterViewModel = viewModelFactory.CreateAdvancedSearchParametersViewModel(simpleSearchParameters, showExtendedDocumentTypesFilters);
            // The extensions and flex store location filters get the same SearchCommand, so both
            // can start a search directly.
            AdvancedSearchParameterViewModel.ExtensionsFilterViewModel.PerformSearchCommand = SearchCommand;
            AdvancedSearchParameterViewModel.FlexStoreLocationsFilterViewModel.PerformSearchCommand = SearchCommand;
            AdvancedSearchParameterViewModel.DisposeWith(this);
            InitializeSubscriptions();
        }

        //
        // Summary:
        //     Starts loading of the subcontaners search info.
        private IObservable<OperationResult<SubContainersSearchInfo>> StartSubContainersSearchInfoLoading()
        {
            // Clears the previous error first, so the value HandleSubContainersInfoLoadingResult
            // returns reflects only this fetch.
            SubContainersLoadingError = null;
            IsLoading = true;
            // Observable.Start runs the call off the calling thread. Any exception is logged and
            // turned into a null result, which the handler treats as a failed load.
            return Observable.Start(() => ndFileExplorerAdapter.GetSubContainersSearchInfo(searchContainerInfo.ContainerId)).Catch(delegate (Exception e)
            {
                exceptionLogger.Log(e);
                return Observable.Return<OperationResult<SubContainersSearchInfo>>(null);
            });
        }

        /// <summary>
        /// Maps the fetch result onto the parameters view model and ends the loading state on every
        /// branch. It returns true when no error message was set.
        /// </summary>
        private bool HandleSubContainersInfoLoadingResult(OperationResult<SubContainersSearchInfo> subContainersInfoLoadingResult)
        {
            if (subContainersInfoLoadingResult?.HasResult == true)
            {
                // A processed folder tree needs no explicit id list, so the list is cleared.
                if (subContainersInfoLoadingResult.Result.FolderTreeProcessed)
                {
                    AdvancedSearchParameterViewModel.SubcontainersForSearch = null;
                    IsLoading = false;
                }
                else if (subContainersInfoLoadingResult.Result.SubContainerIds.Count > MAX_NUMBER_OF_SUBCONTAINERS_FOR_SEARCHING)
                {
                    AdvancedSearchParameterViewModel.SearchSubContainers = false;
                    SubContainersLoadingError = Resources.SeachInFolderWithSubFoldersIsNotAvailableMessage;
                    IsSearchInSubContainersEnabled = false;
                    IsLoading = false;
                }
                else
                {
                    AdvancedSearchParameterViewModel.SubcontainersForSearch = subContainersInfoLoadingResult.Result.SubContainerIds;
                    IsLoading = false;
                }
            }
            else
            {
                // A null result, a result without a value or an exception all end up here and turn
                // sub-container search off.
                AdvancedSearchParameterViewModel.SearchSubContainers = false;
                SubContainersLoadingError = Resources.SearchSubcontainersLoadingError;
                IsLoading = false;
            }
            return string.IsNullOrEmpty(SubContainersLoadingError);
        }

        /// <summary>
        /// Reads the stored criteria under the container id in container mode and under the cabinet
        /// id otherwise, which is the same key OnSearch saves under. A null value makes
        /// PreviousSearchCriteriaExists false.
        /// </summary>
        private void LoadPreviousSearchCriteria()
        {
            SearchContainerInfo searchContainerInfo = this.searchContainerInfo;
            string containerId = (IsContainerSearch ? searchContainerInfo.ContainerId : searchContainerInfo.CabinetId);
            PreviousSearchCriteria = ndFileExplorerAdapter.LoadAdvancedSearchProperties(containerId).ToResult();
        }

        /// <summary>
        /// Rewrites the stored criteria's ids to the current scope before applying them;
        /// ContainerId becomes null for a cabinet-wide search. The stored object itself is changed,
        /// so later applications see the rewritten ids.
        /// </summary>
        private void ApplyPreviousSearchCriteriaValue()
        {
            if (PreviousSearchCriteria != null)
            {
                PreviousSearchCriteria.ContainerId = (IsContainerSearch ? searchContainerInfo.ContainerId : null);
                PreviousSearchCriteria.CabinetId = searchContainerInfo.CabinetId;
                AdvancedSearchParameterViewModel.SetSearchParameters(PreviousSearchCriteria);
            }
        }

        /// <summary>
        /// Change the naming to better suit the search. Used only for email search.
        /// </summary>
        public void ApplyNamingForEmailSearch()
        {
            DocumentNameCaption = Resources.EmailNameCaption;
            CreatedByCaption = Resources.EmailCreatedByCaption;
            CreatedDateCaption = Resources.EmailCreatedDateCaption;
            ModifiedByCaption = Resources.EmailModifiedByCaption;
            ModifiedDateCaption = Resources.EmailModifiedDateCaption;
        }

        /// <summary>
        /// Sets up the scope from the container info, shows the repository-specific options and
        /// starts the background load. It returns false only when the membership request ended with
        /// a Conflict status; other failures just hide the optional features.
        /// </summary>
        public bool InitializeCabinetInfoAndLoadData(SearchContainerInfo info)
        {
            searchContainerInfo = info;
            OperationResult<MembershipModel> membershipOperationResult = ndFileExplorerAdapter.GetMembership();
            // The repository is matched by its guid, ignoring case. If membership or the
            // repository is missing, the options stay null and both option-dependent features are
            // hidden.
            RepositoryInformation repositoryInformation = membershipOperationResult.ToResult()?.Repositories.FirstOrDefault((RepositoryInformation repository) => repository.Guid.Equals(info.RepositoryId, StringComparison.InvariantCultureIgnoreCase));
            RepositoryOptions? repositoryOptions = repositoryInformation?.Options;
            IsSearchVersionTextVisible = repositoryOptions?.HasFlag(RepositoryOptions.VersionDefect) == true;
            IsSearchByFlexStoreLocationVisible = repositoryOptions?.HasFlag(RepositoryOptions.FlexStoreIdSearch) == true;
            // A non-empty container id means the search is limited to that container. This
            // assignment also triggers the scope-switch handlers set up in
            // InitializeSubscriptions.
            IsContainerSearch = !string.IsNullOrEmpty(info.ContainerId);
            IsSearchModeSelectorVisible = IsContainerSearch;
            // Sub-container search is offered only for folders in container mode. It is assigned
            // after IsContainerSearch, so it overwrites the value the scope-switch handler sets
            // whenever that handler has already run.
            bool canSearchInSubContainers = IsSearchModeSelectorVisible && info.Type == StorageItemType.Folder;
            bool isSearchInSubContainersConfigurable = (IsSearchInSubContainersEnabled = canSearchInSubContainers);
            IsSearchInSubContainersConfigurable = isSearchInSubContainersConfigurable;
            SubContainersLoadingError = null;
            UpdateShowCollaborationSpacesFilterIndicator();
            // A missing name keeps the flag at null, not false, so searching stays allowed until
            // LoadCustomProfileAttributes decides.
            if (SetTitle(info, IsContainerSearch))
            {
                IsLoadedCabinetInfoSuccessfully = true;
            }
            LoadCustomProfileAttributes();
            return membershipOperationResult.Status != OperationStatus.Conflict;
        }

        /// <summary>
        /// Formats the title with the container name or the cabinet name. It returns false and
        /// leaves the title unchanged when the info is null or the chosen name is empty.
        /// </summary>
        private bool SetTitle(SearchContainerInfo info, bool setContainerTitle)
        {
            if (info != null)
            {
                string locationName = (setContainerTitle ? info.ContainerName : info.CabinetName);
                if (!string.IsNullOrEmpty(locationName))
                {
                    string format = (setContainerTitle ? Resources.SearchWithinContainerCaption : Resources.SearchWithinCabinetCaption);
                    SearchCabinetTitle = string.Format(format, locationName);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The collaboration spaces filter is shown only when the cabinet has the feature enabled.
        /// Then it is always shown for a cabinet-wide search, but in container mode only when the
        /// container itself is a collaboration space.
        /// </summary>
        private void UpdateShowCollaborationSpacesFilterIndicator()
        {
            var extensionsFilterViewModel = AdvancedSearchParameterViewModel.ExtensionsFilterViewModel;
            bool showFilter;
            if (searchContainerInfo?.IsCollaborationSpacesEnacledForCabinet ?? false)
            {
                if (IsContainerSearch)
                {
                    showFilter = searchContainerInfo != null && searchContainerInfo.Type == StorageItemType.CollaborationSpace;
                }
                else
                {
                    showFilter = true;
                }
            }
            else
            {
                showFilter = false;
            }
            extensionsFilterViewModel.ShowCollaborationSpacesFilter = showFilter;
        }

        /// <summary>
        /// Emits a single notification when the source completes and nothing otherwise. An error is
        /// materialized into a notification that the filter drops, so work chained on this never
        /// runs after a failure.
        /// </summary>
        private IObservable<Notification<T>> ContinueAfter<T>(IObservable<T> observable)
        {
            return from x in observable.Materialize()
                   where x.Kind == NotificationKind.OnCompleted
                   select x;
        }

        /// <summary>
        /// Loads in two stages. First, if no cabinet id is known, the first repository and its
        /// first directory are fetched and used as the cabinet. After that stage completes without
        /// error, flex store locations and the cabinet's profile attributes are fetched and passed
        /// to the parameters view model.
        /// </summary>
        private void LoadCustomProfileAttributes()
        {
            IsLoading = true;
            // With a cabinet id already set, the first stage is Observable.Empty, which completes
            // at once, so the second stage starts straight away. Observable.Start runs its work
            // once and shares the result, so the two subscriptions below do not repeat the
            // directory calls.
            IObservable<Tuple<StorageItemInfo, StorageItemInfo>> cabinetLoading = string.IsNullOrEmpty(searchContainerInfo?.CabinetId)
                ? Observable.Start(() => ndFileExplorerAdapter.GetDirectories(null).ContinueWith((List<StorageItemInfo> repos) => Tuple.Create(repos.First(), ndFileExplorerAdapter.GetDirectories(repos.First()).ToResultOrException().First())).ToResultOrException(), asyncSchedulerInstance)
                : Observable.Empty<Tuple<StorageItemInfo, StorageItemInfo>>();
            // Do runs before the subscriber, so the scope is forced to a cabinet-wide search and
            // searchContainerInfo is replaced before the title is set from it.
            cabinetLoading.Do(delegate (Tuple<StorageItemInfo, StorageItemInfo> result)
            {
                StorageItemInfo repo = result.Item1;
                StorageItemInfo cabinet = result.Item2;
                IsContainerSearch = false;
                IsSearchModeSelectorVisible = false;
                IsSearchInSubContainersConfigurable = false;
                searchContainerInfo = new SearchContainerInfo
                {
                    RepositoryId = repo.Id,
                    CabinetId = cabinet.Id,
                    Type = cabinet.ItemType,
                    CabinetName = ((FileNameInfo)cabinet).Name,
                    IsCollaborationSpacesEnacledForCabinet = cabinet.IsCollaborationSpacesEnabled
                };
                UpdateShowCollaborationSpacesFilterIndicator();
            }).SubscribeUISafe(delegate (Tuple<StorageItemInfo, StorageItemInfo> result)
            {
                SetTitle(searchContainerInfo, setContainerTitle: false);
                IsLoadedCabinetInfoSuccessfully = true;
            }, exceptionLogger, delegate
            {
                IsLoading = false;
                IsLoadedCabinetInfoSuccessfully = false;
            });
            ContinueAfter(cabinetLoading).SelectMany(_ => Observable.Start(delegate
            {
                // Flex store locations are requested only when the repository supports that
                // search; otherwise null is passed on, and BuildMenuItems then receives null.
                OperationResult<List<FlexStoreLocationInfo>> flexStoreLocations = (IsSearchByFlexStoreLocationVisible ? ndFileExplorerAdapter.GetFlexStoreLocations(searchContainerInfo.RepositoryId) : null);
                NdDirectoryMetadata item = cabinetManagementAdapter.GetProfileAttributes(new StorageItemInfo
                {
                    Id = searchContainerInfo.CabinetId,
                    ItemType = StorageItemType.Cabinet
                }).ToResultOrException();
                return Tuple.Create(flexStoreLocations, item);
            }, asyncSchedulerInstance))
             .SubscribeUISafe(delegate (Tuple<OperationResult<List<FlexStoreLocationInfo>>, NdDirectoryMetadata> data)
             {
                 try
                 {
                     OperationResult<List<FlexStoreLocationInfo>> flexStoreLocations = data.Item1;
                     AdvancedSearchParameterViewModel.FlexStoreLocationsFilterViewModel.BuildMenuItems(flexStoreLocations?.Result);
                     NdDirectoryMetadata cabinetMetadata = data.Item2;
                     // A cabinet without profile attributes leaves the attribute list and
                     // HasProfileAttributes untouched.
                     if (cabinetMetadata.ProfileAttributes.Any())
                     {
                         // Linked attributes are resolved over the whole list before each
                         // attribute starts its date range observer.
                         List<ProfileAttributeViewModel> list = cabinetMetadata.ProfileAttributes.ConvertAll((ProfileAttribute attribute) => viewModelFactory.CreateProfileAttributeViewModel(attribute, true, true, true, true));
                         ProfileAttributesHelper.ResolveLinkedAttributes(list);
                         IEnumerable<ProfileAttributeViewModel> pAttributes = list.Select(delegate (ProfileAttributeViewModel attr)
                         {
                             attr.InitializeDateRangeObserver();
                             return attr;
                         });
                         // Attribute groups are requested, by cabinet id and attribute ids, only
                         // when profile groups are configured; otherwise null is passed.
                         AdvancedSearchParameterViewModel.ProfileAttributes.InitializeFromCollection(pAttributes, showGroupedAttributes && list.Any() ? ndProfileAttributesGroupAdapter.GetGroups(cabinetMetadata.CabinetId, pAttributes.Select((ProfileAttributeViewModel i) => i.Model.Id).ToList()) : null);
                         AdvancedSearchParameterViewModel.HasProfileAttributes = pAttributes.Any();
                     }
                     // Stored criteria are loaded only now, after the attributes exist; they are
                     // applied automatically only when the caller's simple search request was
                     // empty.
                     LoadPreviousSearchCriteria();
                     if (simpleSearchParameters.IsEmpty)
                     {
                         ApplyPreviousSearchCriteriaValue();
                     }
                     AdvancedSearchParameterViewModel.SetSearchContainer(searchContainerInfo, IsContainerSearch);
                 }
                 finally
                 {
                     // The finally block clears the busy flag even when building the attributes
                     // throws.
                     IsLoading = false;
                 }
             }, exceptionLogger, delegate
             {
                 IsLoading = false;
             });
            // Unlike WhenAnyValue, this does not emit the current value, so the filter is updated
            // only on later scope changes.
            this.ObservableForProperty((AdvancedSearchDialogViewModel x) => x.IsContainerSearch).SubscribeUISafe(delegate
            {
                UpdateShowCollaborationSpacesFilterIndicator();
            }, exceptionLogger);
        }

        private void OnClear()
        {
            AdvancedSearchParameterViewModel.ClearSearchParameters();
        }

        /// <summary>
        /// Runs a search only with filled and valid criteria. The typed strings are trimmed and the
        /// criteria saved under the scope's id before the dialog closes with true.
        /// </summary>
        private void OnSearch()
        {
            if (!SearchCriteriaWereFilled)
            {
                messageProvider.ShowInformation(Properties.Resources.EmptySearchCriteriaMessage);
            }
            else if (AdvancedSearchParameterViewModel.ValidateSearchParameters())
            {
                AdvancedSearchParameterViewModel.TrimUserTypedStringProperties();
                SearchContainerInfo searchContainerInfo = this.searchContainerInfo;
                ndFileExplorerAdapter.SaveAdvancedSearchProperties(IsContainerSearch ? searchContainerInfo.ContainerId : searchContainerInfo.CabinetId, AdvancedSearchParameterViewModel.GetSearchParameters());
                CloseDialogCommand.Execute(true);
            }
        }

        /// <summary>
        /// After the stored values are applied, each profile attribute present in both the stored
        /// criteria and the current cabinet is made visible and given its stored value. Stored ids
        /// the cabinet does not have are ignored.
        /// </summary>
        private void OnApplyPreviousProfile(bool closeDialogAfterApplying)
        {
            AdvancedSearchParameterViewModel.SetSearchParameters(PreviousSearchCriteria);
            if (PreviousSearchCriteria.ProfileAttributes?.Any() == true)
            {
                foreach (ProfileAttributeViewModel item in AdvancedSearchParameterViewModel.ProfileAttributes.Where((ProfileAttributeViewModel i) => PreviousSearchCriteria.ProfileAttributes.Keys.Contains(i.Model.Id)))
                {
                    item.IsVisible = true;
                    item.Model.Value = PreviousSearchCriteria.ProfileAttributes[item.Model.Id];
                }
            }
            if (closeDialogAfterApplying)
            {
                CloseDialogCommand.Execute(true);
            }
        }
    }
}
