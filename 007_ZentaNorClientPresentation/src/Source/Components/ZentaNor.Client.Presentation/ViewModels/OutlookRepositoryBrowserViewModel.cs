/*
 * Drives the repository browser shown inside Outlook. It sets up the shared item list, search and
 * navigation tree view models for Outlook behaviour, reloads the tree after login or when offline
 * mode ends, and hides the documents area on logout or offline confirmation. Selecting a document
 * in the list shows a loading state and starts a background preview request; only the newest
 * request's result reaches the preview panel. Opening items, from the list or from the preview
 * panel, first records the current location as recent, then maps the dialog result to an obtain
 * mode and hands the requests to the echoing service adapter. StartLoading loads the tree,
 * restores saved column sizes and search criteria, and fills the list of openable extensions that
 * mode selection reads; SaveVisualParameters writes those settings back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Controls;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.ViewModels.Login;
using ZentaNor.Client.Presentation.ViewModels.SecuredLinks;
using ZentaNor.Rest.Contracts;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Enums.V1;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ReactiveUI;
using IEventStream = ZentaNor.Client.Common.Contracts.netfx.System.Reactive.IEventStream;
using ObtainDocumentWorkerRequest = ZentaNor.Client.Common.Contracts.Infrastructure.ObtainDocument.ObtainDocumentWorkerRequest;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// Outlook variant of the repository browser, layered on the base browser, which receives the
    /// logger, explorer adapter, message provider, factory, event stream and search node helper.
    /// </summary>
    public class OutlookRepositoryBrowserViewModel : BaseRepositoryBrowserViewModel
    {
        #region private fields
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;
        private readonly ICabinetManagementAdapter cabinetManagementAdapter;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IScheduler asyncScheduler;
        private readonly IPlatformConnectionStateProvider platformConnectionStateProvider;
        private readonly IWebBrowserHelper webBrowserHelper;
        /// <summary>
        /// Backing field for NdDocumentPreviewPanelViewModel, whose setter raises no change
        /// notification.
        /// </summary>
        private NdDocumentPreviewPanelViewModel ndDocumentPreviewPanelViewModel;
        private HorizontalProgressBarViewModel horizontalProgressBarViewModel;
        private bool isNavigationTreePanelBusy;
        private bool isDocumentListVisualDataInitialized;
        /// <summary>
        /// Filled on the background scheduler by StartLoading and compared case-insensitively by
        /// GetObtainDocumentMode when deciding how a document is opened.
        /// </summary>
        private List<string> availableDocumentExtensions;
        /// <summary>
        /// Starts visible; the offline confirmation and logout handlers hide the area, and
        /// ReloadContent shows it again.
        /// </summary>
        private bool isDocumentsAreaVisible = true;
        /// <summary>
        /// Starts at 1 and is exposed through DpiScaleFactor with change notification.
        /// </summary>
        private double dpiScaleFactor = 1;


        #endregion
        #region public constructors
        public OutlookRepositoryBrowserViewModel(
            IExceptionLogger exceptionLogger,
            INdFileExplorerAdapter ndFileExplorerAdapter,
            IEchoingServiceAdapter echoingServiceAdapter,
            ICabinetManagementAdapter cabinetManagementAdapter,
            IMessageProvider messageProvider,
            IEventStream eventStream,
            ViewModelFactory viewModelFactory,
            SearchViewModel searchViewModel,
            NdItemsListViewModel ndItemsListViewModel,
            NavigationTreeViewModel navigationTreeViewModel,
            NdDocumentPreviewPanelViewModel ndDocumentPreviewPanelViewModel,
            IPlatformConnectionStateProvider platformConnectionStateProvider,
            IScheduler asyncScheduler,
            ISearchNodeHelper searchNodeHelper,
            IWebBrowserHelper webBrowserHelper,
            HorizontalProgressBarViewModel horizontalProgressBarViewModel,
            LoginOperationViewModel loginOperationViewModel) :
            base(exceptionLogger, ndFileExplorerAdapter, messageProvider, viewModelFactory, eventStream, searchNodeHelper)
        {
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.echoingServiceAdapter = echoingServiceAdapter;
            this.exceptionLogger = exceptionLogger;
            this.asyncScheduler = asyncScheduler;
            this.cabinetManagementAdapter = cabinetManagementAdapter;
            this.ndDocumentPreviewPanelViewModel = ndDocumentPreviewPanelViewModel;
            this.platformConnectionStateProvider = platformConnectionStateProvider;
            this.webBrowserHelper = webBrowserHelper;
            this.horizontalProgressBarViewModel = horizontalProgressBarViewModel;

            OfflineModeOverlayViewModel = viewModelFactory.GetOfflineModeOverlayViewModel();

            LoginOperationViewModel = loginOperationViewModel;

            //// handling offline mode changes
            eventStream.Of<OfflineConfirmaitonMessage>()
                .SubscribeUISafe(_ =>
                {
                    // Confirming offline mode hides the documents area without reloading; a later
                    // switch back online or a login shows it again through ReloadContent.
                    IsDocumentsAreaVisible = false;
                },
                exceptionLogger);

            //// handling login
            eventStream.Of<LoginMessage>()
                .SubscribeUISafe(_ =>
                {
                    // Login, already-logged-in and leaving offline mode all go through
                    // ReloadContent, so each of them re-reads navigation settings and reloads the
                    // tree.
                    ReloadContent();
                },
                exceptionLogger);

            //// handling already logged in
            eventStream.Of<AlreadyLoggedInMessage>()
                .SubscribeUISafe(_ =>
                {
                    ReloadContent();
                },
                exceptionLogger);

            //// handling offline mode changes
            eventStream.Of<OfflineModeChangedMessage>()
                .Where(message => !message.IsOfflineMode)
                .SubscribeUISafe(_ =>
                {
                    //// Here Outlook version: online navigation should be reloaded after cancel of offline confirmation
                    ReloadContent();
                },
                exceptionLogger);

            //// handling logout
            eventStream.Of<LogoutMessage>()
                .SubscribeUISafe(_ =>
                {
                    // Logout only hides the documents area; the tree is left as it is until the
                    // next login reloads it.
                    IsDocumentsAreaVisible = false;
                },
                exceptionLogger);

            // The tree panel stays busy until LoadTreeView finds the client authenticated, so an
            // unauthenticated start keeps the busy state.
            IsNavigationTreePanelBusy = true;

            //// OUTLOOK VERSION OF RepositoryNavigation SPECIFIC PROPERTIES ->
            ndItemsListViewModel.VersionDetailDialogApplyButtonCaption = Resources.Open;
            ndItemsListViewModel.EnableMultiSelect = true;
            ndItemsListViewModel.EnableMultiSelectedContextMenu = true;
            ndItemsListViewModel.OpenButtonCaption = Resources.Open;

            //// attachment operations only in Outlook
            ndItemsListViewModel.IncludeAttachments = true;
            ndItemsListViewModel.VersionMenuItemCaption = Resources.VersionsAndAttachmentsContextMenuItem;
            ndItemsListViewModel.VersionDetailsDialogTitle = Resources.VersionsAndAttachmentsCaption;
            ndItemsListViewModel.IsShownOnOpenDialog = true;
            ndItemsListViewModel.ShownEmailOperationMenuItems = true;

            // Directory activation in the list is handled by OnDirectorySelected below, which
            // moves the selection in the navigation tree instead.
            ndItemsListViewModel.IsNavigationEnabled = false;
            //// <- OUTLOOK VERSION OF RepositoryNavigation SPECIFIC PROPERTIES

            ndItemsListViewModel.CustomColumnsViewType = CustomColumnsViewType.WorkspaceView;
            // When the secured links window runs this deferred action, it creates an email
            // containing the links.
            ndItemsListViewModel.DeferredSecuredLinksEmailCreationAction = DeferredSecuredLinksEmailCreationAction;

            searchViewModel.ApplyNamingForEmailSearch();

            NdDocumentPreviewPanelViewModel.PreviewNotLoadedCaption = Resources.PreviewIsUnavaliable;

            // All Outlook-specific list settings are applied before this call; the commands below
            // read the NavigationTreeViewModel and NdItemsListViewModel properties rather than the
            // constructor arguments.
            InitializeComponents(navigationTreeViewModel, ndItemsListViewModel, searchViewModel, null);

            // Selecting a directory in the list selects the child of the populated tree directory
            // that has the same id, keeping the tree and the list in step.
            ndItemsListViewModel.OnDirectorySelected = ReactiveCommandHelper.CreateSyncCommand((item) =>
            {
                var directoryItem = (DirectoryContentItemViewModel)item;
                if (directoryItem != null)
                {
                    NavigationTreeViewModel.SelectPopulatedDirectoryChildItem(directoryItem.Model.Id);
                }
            }).DisposeWith(this);

            // Input that is not a SelectedDocumentsDataModel is ignored; the current location is
            // stored as recent before the documents are opened.
            NdItemsListViewModel.ProcessDocuments = ReactiveCommandHelper.CreateSyncCommand((object selectionInfo) =>
            {
                var documentSelectionData = selectionInfo as SelectedDocumentsDataModel;
                if (documentSelectionData != null)
                {
                    UpdateRecent();
                    HandleDocumentSelection(documentSelectionData);
                }
            }).DisposeWith(this);

            // Opening from the preview panel builds a one-item selection from the previewed
            // document, so it takes the same recent-location and open path as the list.
            this.NdDocumentPreviewPanelViewModel.OpenDocumentCommand = ReactiveCommandHelper.CreateSyncCommand((object _) =>
            {
                var documentSelectionData = new SelectedDocumentsDataModel();
                documentSelectionData.SelectedItems = new List<StorageItemVersionInfo>() ;
                UpdateRecent();
                documentSelectionData.SelectedItems.Add(new StorageItemVersionInfo(NdDocumentPreviewPanelViewModel.Document.Model));
                HandleDocumentSelection(documentSelectionData);
            }).DisposeWith(this);

            //// Preview for Outlook only
            this.WhenAnyValue(vm => vm.NdItemsListViewModel.SelectedItem)
                .Where(item => item?.Model?.ItemType == StorageItemType.Document)
                .Do(SetPreviewLoadingInfo)
            .Select(item =>
            {
                // Only document rows pass the filter, and a null selection is dropped by the
                // null-conditional check. SetPreviewLoadingInfo runs before each request starts.
                // Switch disposes of the previous request's subscription when a new one begins,
                // which cancels the earlier server operation if it is unfinished, so a slow
                // earlier preview cannot overwrite a later selection.
                return GetPreviewUrl(item.Identifier, item.Model.Version);
            })
            .Switch()
            .SubscribeUISafe(ProcessDocumentPreviewResponse, exceptionLogger).DisposeWith(this);      

            // Created with no handler of its own; whatever subscribes to it supplies the
            // behaviour.
            DropToLocation = ReactiveCommand.Create();



        }
        #endregion

        #region private methods
        /// <summary>
        /// Passed to the item list as its deferred secured-links action.
        /// </summary>
        private void DeferredSecuredLinksEmailCreationAction(SecuredLinkWindowViewModel securedLinkWindowViewModel)
        {
            securedLinkWindowViewModel.SecuredLinkOptionsViewModel.CreateEmailWithLinks();
        }
        #endregion

        #region public methods
        /// <summary>
        /// Search criteria are stored as an int, and StartLoading casts them back to
        /// SearchCriteria. The workspace view type is saved separately through the echoing service
        /// adapter.
        /// </summary>
        public void SaveVisualParameters()
        {
            var actualParameters = new OutlookDocumentListPanelVisualParameters();
            actualParameters.SearchCriteria = (int)SearchViewModel.SelectedSearchCriteria;
            actualParameters.AttributesColumnSizes = NdItemsListViewModel.GetActualColumnsSize();

            ndFileExplorerAdapter.SaveOutlookDocumentListParameters(actualParameters);

            echoingServiceAdapter.UpdateWorkspacesDefaultView(NdItemsListViewModel.WorkspacesViewType);
        }
        #endregion

        #region private

        /// <summary>
        /// Navigation settings are read on the background scheduler. Their workspace view type is
        /// then applied on the UI side, and the authentication check and tree load are queued on
        /// the main thread scheduler. If the client is not authenticated at that point, the tree is
        /// not loaded and the panel stays busy.
        /// </summary>
        private void LoadTreeView()
        {
            Observable.Start(() => NavigationSettingsHelper.GetNavigationSettings(echoingServiceAdapter, exceptionLogger), asyncScheduler)
                .SubscribeUISafe(
                    navSettings =>
                    {
                        this.NdItemsListViewModel.WorkspacesViewType = navSettings.WorkspacesDefaultView;
                        Observable.Start(() =>
                        {
                            if (platformConnectionStateProvider.IsClientAuthenticated())
                            {
                                this.IsNavigationTreePanelBusy = false;
                                this.NavigationTreeViewModel.LoadNavigationItems(navSettings.OutlookAttachNavigation,
                                    navSettings.WorkspacesNavigationCabinet);
                            }
                        }, RxApp.MainThreadScheduler);
                    }, exceptionLogger).DisposeWith(this);
        }

        /// <summary>
        /// Starts two independent loads: the tree through LoadTreeView, and the list's visual
        /// settings plus openable extensions. Their completion order is not fixed.
        /// </summary>
        public void StartLoading()
        {
            LoadTreeView();

            Observable.Start(() =>
                {
                    var visualParameters = ndFileExplorerAdapter.GetOutlookDocumentListVisualParameters();
                    // A missing saved configuration falls back to the default parameters, so the
                    // callback below always receives values to apply.
                    if (visualParameters == null)
                    {
                        visualParameters = OutlookDocumentListPanelVisualParameters.DefaultParameters;
                    }
                    availableDocumentExtensions = ndFileExplorerAdapter.GetAllAvailableForOpeningExtensions();
                    return visualParameters;
                }, asyncScheduler)
                .SubscribeUISafe(visualParameters =>
                    {
                        this.NdItemsListViewModel.AttributesColumnSizes = visualParameters.AttributesColumnSizes;
                        this.SearchViewModel.SelectedSearchCriteria = (SearchCriteria) visualParameters.SearchCriteria;

                        // Set only after the column sizes and criteria are applied, so anything
                        // bound to this flag sees the restored values.
                        this.IsDocumentListVisualDataInitialized = true;
                    }
                    , exceptionLogger).DisposeWith(this);
        }

        /// <summary>
        /// Shows the documents area again before reloading the tree, undoing the hide from logout
        /// or offline confirmation.
        /// </summary>
        private void ReloadContent()
        {
            IsDocumentsAreaVisible = true;
            LoadTreeView();
        }

        /// <summary>
        /// Resets the panel for a new document before its URL is known: the web control and any
        /// not-loaded message are hidden, and the loading flag, document and title are set.
        /// ProcessDocumentPreviewResponse later supplies the URL or an error.
        /// </summary>
        private void SetPreviewLoadingInfo(DirectoryContentItemViewModel item)
        {
            NdDocumentPreviewPanelViewModel.HideWebControl = true;
            NdDocumentPreviewPanelViewModel.IsPreviewLoading = true;
            NdDocumentPreviewPanelViewModel.Document = item;
            NdDocumentPreviewPanelViewModel.ShowMessagePreviewNotLoaded = false;

            NdDocumentPreviewPanelViewModel.SetupDocumentTitle(item.Model.Name, item.Model.Extension, item.Model.Identifier, item.Model.VersionLabel);
        }

        /// <summary>
        /// Returns a cold observable, so each subscription from Switch starts its own request with
        /// a fresh operation id. Errors from the request are turned by Catch into a ServerError
        /// result rather than an error signal, which keeps the UI subscription in the constructor
        /// alive. The outer try only covers building the observable.
        /// </summary>
        private IObservable<OperationResult<DocumentPreviewResponse>> GetPreviewUrl(string identifier, int version)
        {
            try
            {
                return Observable.Create<OperationResult<DocumentPreviewResponse>>(observer =>
                {
                    var isCompleted = false;
                    // Generated per subscription and shared by the request and by CancelOperation
                    // in the disposal below.
                    var operationId = Guid.NewGuid().ToString(); //// Without unique operationId associated with cancellation token preview request will be canceled if sameers request will be started before first request completition
                    // Task.Run keeps the synchronous adapter call off the subscribing thread.
                    // TakeUntil completes the sequence without a value when the view unloads,
                    // leaving isCompleted false so that disposal cancels the server operation.
                    var disposable = Observable.StartAsync(async () => await Task.Run(() => echoingServiceAdapter.GetDocumentPreviewUrl(identifier, version.ToString(), ApiVersion.V1, operationId)))
                        .Do(a => isCompleted = true)
                        .TakeUntil(ViewUnloaded)
                        .Subscribe(observer);

                    // Runs when Switch moves on, when the view unloads or when the sequence ends.
                    // Cancellation is sent only if no result arrived, and a failure there is
                    // logged and swallowed so disposal never throws.
                    return Disposable.Create(() =>
                    {
                        disposable.Dispose();
                        if (!isCompleted)
                        {
                            try
                            {
                                ndFileExplorerAdapter.CancelOperation(operationId);
                            }
                            catch (Exception ex)
                            {
                                exceptionLogger.Log(ex);
                            }
                        }
                    });
                })
                .Catch<OperationResult<DocumentPreviewResponse>, Exception>(ex =>
                {
                    exceptionLogger.Log(ex);
                    var errorResult = new OperationResult<DocumentPreviewResponse>();
                    errorResult.Status = OperationStatus.ServerError;
                    return Observable.Return(errorResult);
                });
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex);
                var result = new OperationResult<DocumentPreviewResponse>();
                result.Status = OperationStatus.ServerError;
                return Observable.Return(result);
            }
        }

        /// <summary>
        /// Success with a non-empty URL restarts the browser helper and shows that URL; success
        /// with a null or empty URL shows the not-loaded error. A cancelled result changes nothing.
        /// Any other status, including the ServerError that GetPreviewUrl produces from exceptions,
        /// shows the error.
        /// </summary>
        private void ProcessDocumentPreviewResponse(OperationResult<DocumentPreviewResponse> result)
        {
            try
            {
                switch (result.Status)
                {
                    case OperationStatus.Success:
                        webBrowserHelper.Restart();
                        NdDocumentPreviewPanelViewModel.PreviewUrl = result.Result?.Url;

                        if (string.IsNullOrEmpty(NdDocumentPreviewPanelViewModel.PreviewUrl))
                        {
                            NdDocumentPreviewPanelViewModel.ShowNotLoadedError();
                        }

                        break;
                    case OperationStatus.OperationCanceled:
                        break;

                    default:
                        NdDocumentPreviewPanelViewModel.ShowNotLoadedError();
                        break;
                }
            }
            catch (Exception ex)
            {
                exceptionLogger.Log(ex);
                NdDocumentPreviewPanelViewModel.ShowNotLoadedError();
            }
        }

        /// <summary>
        /// Maps the dialog outcome to an obtain mode. For example, ReadOnly opens read-only with
        /// the print flag set, while OpenCurrentVersion opens read-only without it. Any other
        /// result opens nothing.
        /// </summary>
        private void HandleDocumentSelection(SelectedDocumentsDataModel selectedDocumentsData)
        {
            switch (selectedDocumentsData.Result)
            {
                case DialogResult.Open:
                    OpenDocument(selectedDocumentsData, ObtainDocumentMode.Obtain);
                    break;
                case DialogResult.OpenCurrentVersion:
                    OpenDocument(selectedDocumentsData, ObtainDocumentMode.ReadOnly);
                    break;
                case DialogResult.ReadOnly:
                    OpenDocument(selectedDocumentsData, ObtainDocumentMode.ReadOnly, true);
                    break;
                case DialogResult.OpenActionable:
                    OpenDocument(selectedDocumentsData, ObtainDocumentMode.Checkout);
                    break;
            }
        }

        /// <summary>
        /// Document versions and attachments are handled independently, so one selection can send
        /// both kinds of request. Attachments always use the read-only attachment mode, whatever
        /// mode and print flag were passed in.
        /// </summary>
        private void OpenDocument(SelectedDocumentsDataModel selectedDocumentsData, ObtainDocumentMode mode, bool isPrintRequest = false)
        {
            if (selectedDocumentsData.SelectedItems != null)
            {
                var selectedItems = selectedDocumentsData.SelectedItems.Select(info => new ObtainDocumentWorkerRequest
                {
                    Id = info.StorageItem.Id,
                    Version = info.VersionNumber,
                    Mode = GetObtainDocumentMode(info, mode),
                    ObtainProcessInitializedPlace = ObtainProcessInitializedPlace.OutlookExtendedClientRepositoryBrowser,
                    IsPrintRequest = isPrintRequest
                }).ToList();
                echoingServiceAdapter.OpenDocuments(selectedItems);
            }
            if (selectedDocumentsData.SelectedAttachmentItems != null)
            {
                var selectedAttachmentItems = selectedDocumentsData.SelectedAttachmentItems.Select(attachmentInfo => new ObtainDocumentWorkerRequest
                {
                    AttachmentInfo = attachmentInfo,
                    Extension = attachmentInfo?.Extension,
                    Mode = ObtainDocumentMode.IsOpenReadOnlyAttachment,
                    ObtainProcessInitializedPlace = ObtainProcessInitializedPlace.OutlookExtendedClientRepositoryBrowser
                }).ToList();
                echoingServiceAdapter.OpenReadOnlyAttachments(selectedAttachmentItems);
            }
            
        }

        private ObtainDocumentMode GetObtainDocumentMode(StorageItemVersionInfo document, ObtainDocumentMode initialObtainMode)
        {
            // The extension is taken through NullCheck from the version, with the item's own
            // extension passed as the fallback.
            var extension = document.Version.NullCheck(v => v.Extension, document.Extension);
            var isAvailableForOpening = availableDocumentExtensions.Any(i => string.Equals(i, extension, StringComparison.OrdinalIgnoreCase));
            // Example: with "docx" in the list, a "DOCX" item keeps the requested mode. An
            // extension not in the list becomes ReplaceWithEmailBody, or
            // ReplaceWithEmailBodyForceCurrentVersion when checkout was requested.
            if (!isAvailableForOpening)
            {
                if (initialObtainMode != ObtainDocumentMode.Checkout)
                {
                    return ObtainDocumentMode.ReplaceWithEmailBody;
                }

                return ObtainDocumentMode.ReplaceWithEmailBodyForceCurrentVersion;
            }

            return initialObtainMode;
        }

        /// <summary>
        /// The workspace is added to recents only when both a parent workspace and a parent cabinet
        /// are found. The populated directory is always stored as the recent location, with its
        /// path built from the address bar items, and as the saved navigation location.
        /// </summary>
        private void UpdateRecent()
        {
            var parentWorkspace = NavigationTreeViewModel.PopulatedDirectory.GetParentWorkspace();
            var parentCabinet = NavigationTreeViewModel.PopulatedDirectory.GetParentCabinet();
            if (parentWorkspace != null && parentCabinet != null)
            {
                cabinetManagementAdapter.AddWorkspaceToRecent(parentCabinet.Id, parentWorkspace.Id);
            }

            var locationInfo = new RecentLocationStorageInfo(NavigationTreeViewModel.PopulatedDirectory.Model);
            locationInfo.Path = PathGeneratorHelper.ConvertPathItemsToSolidPath(AddressBarItems);
            ndFileExplorerAdapter.UpdateRecentLocation(locationInfo);
            NavigationSettingsHelper.SaveNavigationLocation(NavigationTreeViewModel.PopulatedDirectory, ndFileExplorerAdapter, exceptionLogger);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Bound to the tree panel's busy state: set true in the constructor and false by
        /// LoadTreeView once the client is authenticated.
        /// </summary>
        public bool IsNavigationTreePanelBusy
        {
            get { return isNavigationTreePanelBusy; }
            set { this.RaiseAndSetIfChanged(ref isNavigationTreePanelBusy, value); }
        }

        public bool IsDocumentListVisualDataInitialized
        {
            get { return isDocumentListVisualDataInitialized; }
            set { this.RaiseAndSetIfChanged(ref isDocumentListVisualDataInitialized, value); }
        }

        /// <summary>
        /// Replacing this instance raises no notification, so bindings keep the panel they first
        /// read.
        /// </summary>
        public NdDocumentPreviewPanelViewModel NdDocumentPreviewPanelViewModel
        {
            get => ndDocumentPreviewPanelViewModel;
            set => ndDocumentPreviewPanelViewModel = value;
        }

        public bool IsDocumentsAreaVisible
        {
            get => isDocumentsAreaVisible;
            set => this.RaiseAndSetIfChanged(ref isDocumentsAreaVisible, value);
        }

        public double DpiScaleFactor
        {
            get => dpiScaleFactor;
            set => this.RaiseAndSetIfChanged(ref dpiScaleFactor, value);
        }

        /// <summary>
        /// Injected through the constructor and exposed read-only.
        /// </summary>
        public HorizontalProgressBarViewModel HorizontalProgressBarViewModel => horizontalProgressBarViewModel;
        public OfflineModeOverlayViewModel OfflineModeOverlayViewModel { get; }

        public ReactiveCommand<object> DropToLocation { get; set; }

        public LoginOperationViewModel LoginOperationViewModel { get; }

        #endregion
    }
}
