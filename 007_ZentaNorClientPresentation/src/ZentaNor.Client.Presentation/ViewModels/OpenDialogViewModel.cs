/*
 * Runs an open-document dialog on top of a repository browser and turns what the user picks into a
 * dialog result. The constructor loads saved layout into the browser and connects the browser's
 * item list and navigation tree to this dialog. It also builds the commands that end the dialog.
 * Callers use Initialize to set captions, filters and options before showing it. ViewLoaded loads
 * the navigation tree, and ViewUnloaded writes the layout back into the static
 * DialogVisualParameters cache, which all instances share. Every exit path passes through one of
 * the two CloseDialog overloads, which leave the outcome in Model.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using ReactiveUI;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Extensions;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.ViewModels.DocumentDetailsPanel;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// View model that is used for the Open Dialog
    /// </summary>
    public class OpenDialogViewModel : DialogReactiveObject
    {
        /// <summary>
        /// Used only by SaveNavigationTreeState, to add the current workspace to the cabinet's
        /// recent list.
        /// </summary>
        private readonly ICabinetManagementAdapter cabinetManagementAdapter;
        private readonly RepositoryBrowserViewModel browserViewModel;
        private readonly IExceptionLogger exceptionLogger;
        /// <summary>
        /// Read in OnViewLoaded to fetch navigation settings, such as the default workspace view
        /// and the navigation cabinet.
        /// </summary>
        private readonly IEchoingServiceAdapter adapter;
        /// <summary>
        /// Serves InitializeVisualparameters, which loads the dialog layout by type name, and
        /// SaveNavigationTreeState, which stores the recent and last navigation location.
        /// </summary>
        private readonly INdFileExplorerAdapter ndFileExplorerAdapter;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly ISplunkEventsPublisher splunkEventsPublisher;
        
        /// <summary>
        /// Holds the dialog outcome. The constructor sets it to an empty instance.
        /// CloseDialog(SelectedDocumentsDataModel) replaces it completely, while
        /// CloseDialog(DialogResult) only overwrites its Result.
        /// </summary>
        public SelectedDocumentsDataModel Model { get; set; }

        /// <summary>
        /// Gets or sets the open local file dialog.
        /// </summary>
        /// <value>
        /// The open local file dialog.
        /// </value>
        public ICommand OpenLocalFileDialog { get; set; }

        /// <summary>
        /// Gets the open selected command.
        /// </summary>
        /// <value>
        /// The open selected.
        /// </value>
        public IReactiveCommand<object> OpenSelected { get; private set; }



        /// <summary>
        /// Gets or sets the open web application.
        /// </summary>
        /// <value>
        /// The open web application.
        /// </value>
        public ICommand OpenWebApp { get; set; }

        /// <summary>
        /// Gets the view loaded command.
        /// </summary>
        /// <value>
        /// The view loaded.
        /// </value>
        public IReactiveCommand<object> ViewLoaded { get; private set; }

        /// <summary>
        /// Gets the view unloaded command.
        /// </summary>
        /// <value>
        /// The view unloaded.
        /// </value>
        public IReactiveCommand<object> ViewUnloaded { get; private set; }

        /// <summary>
        /// These properties use RaiseAndSetIfChanged, so a change notification is raised only when
        /// the new value differs from the stored one.
        /// </summary>
        private string openButtonCaption;
        /// <summary>
        /// Gets or sets the open button caption.
        /// </summary>
        public string OpenButtonCaption
        {
            get { return openButtonCaption; }
            set { this.RaiseAndSetIfChanged(ref openButtonCaption, value); }
        }

        private string dialogTitle;
        /// <summary>
        /// Gets or sets the dialog title.
        /// </summary>
        public string DialogTitle
        {
            get { return dialogTitle; }
            set { this.RaiseAndSetIfChanged(ref dialogTitle, value); }
        }

        /// <summary>
        /// Gets the browser view model.
        /// </summary>
        public RepositoryBrowserViewModel BrowserViewModel => this.browserViewModel;

        private int browserViewStyleIndex;
        /// <summary>
        /// Gets or sets the browser view style index.
        /// </summary>
        public int BrowserViewStyleIndex
        {
            get { return browserViewStyleIndex; }
            set { this.RaiseAndSetIfChanged(ref browserViewStyleIndex, value); }
        }

        /// <summary>
        /// Has no backing field. It reads and writes the navigation tree's flag directly, and this
        /// class raises no change notification of its own for it.
        /// </summary>
        public bool ShowBrowseLocal
        {
            get
            {
                return browserViewModel.NavigationTreeViewModel.ShowBrowseLocal;
            }
            set
            {
                browserViewModel.NavigationTreeViewModel.ShowBrowseLocal = value;
            }
        }

        private bool showConvertToPdfCheckBox;
        /// <summary>
        /// Gets or sets the convert to pdf checkbox visibility
        /// </summary>
        public bool ShowConvertToPdfCheckBox
        {
            get { return showConvertToPdfCheckBox; }
            set { this.RaiseAndSetIfChanged(ref showConvertToPdfCheckBox, value); }
        }

        private bool convertToPdfEnabled;
        /// <summary>
        /// Gets or sets the convert to pdf checkbox enabled status
        /// </summary>
        public bool ConvertToPdfEnabled
        {
            get { return convertToPdfEnabled; }
            set { this.RaiseAndSetIfChanged(ref convertToPdfEnabled, value); }
        }

        private bool showOpenAsNewVersionCheckBox;
        /// <summary>
        /// Gets or sets whether the "Open as new version" option is enabled
        /// </summary>
        public bool OpenAsNewVersionEnabled
        {
            get { return openAsNewVersionEnabled; }
            set { this.RaiseAndSetIfChanged(ref openAsNewVersionEnabled, value); }
        }

        private bool openAsNewVersionEnabled;
        /// <summary>
        /// Gets or sets the "Open as new version" checkbox visibility
        /// </summary>
        public bool ShowOpenAsNewVersionCheckBox
        {
            get { return showOpenAsNewVersionCheckBox; }
            set { this.RaiseAndSetIfChanged(ref showOpenAsNewVersionCheckBox, value); }
        }


        private bool openAsNewVersion;
        /// <summary>
        /// Gets or sets whether the "Open as new version" option is checked
        /// </summary>
        public bool OpenAsNewVersion
        {
            get { return openAsNewVersion; }
            set { this.RaiseAndSetIfChanged(ref openAsNewVersion, value); }
        }

        private bool convertToPdf;
        /// <summary>
        /// Gets or sets the convert to pdf status
        /// </summary>
        public bool ConvertToPdf
        {
            get { return convertToPdf; }
            set { this.RaiseAndSetIfChanged(ref convertToPdf, value); }
        }

        /// <summary>
        /// The custom path that should be open on dialog init. Used to origin version window at the same folder of origin document
        /// </summary>
        public List<string> CustomNavigationPath { get; set; }

        /// <summary>
        /// A flag for whether custom path must be shown even if last location of app must be restored.
        /// </summary>
        public bool IgnoreLocationIfPathPresents { get; set; }

        /// <summary>
        /// The global cache for dialog visual parameters.
        /// </summary>
        public static DialogVisualParameters DialogVisualParameters { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenDialogViewModel" /> class.
        /// </summary>
        public OpenDialogViewModel(
            ICabinetManagementAdapter cabinetManagementAdapter,
            RepositoryBrowserViewModel browserViewModel,
            IExceptionLogger exceptionLogger,
            IEchoingServiceAdapter adapter,
            INdFileExplorerAdapter ndFileExplorerAdapter,
            IEnvironmentHelper environmentHelper,
            ISplunkEventsPublisher splunkEventsPublisher)
        {
            this.cabinetManagementAdapter = cabinetManagementAdapter;
            this.browserViewModel = browserViewModel;
            this.exceptionLogger = exceptionLogger;
            this.adapter = adapter;
            this.ndFileExplorerAdapter = ndFileExplorerAdapter;
            this.environmentHelper = environmentHelper;
            this.splunkEventsPublisher = splunkEventsPublisher;
            // Created here so that CloseDialog(DialogResult) has an instance to write Result into,
            // even when no selection ever arrives.
            Model = new SelectedDocumentsDataModel();

            ViewLoaded = ReactiveCommand.Create();
            // SubscribeSafe routes any exception thrown by OnViewLoaded to the exception logger
            // instead of letting it escape the command.
            ViewLoaded.SubscribeSafe(_ => OnViewLoaded(), exceptionLogger);
            ViewUnloaded = ReactiveCommand.Create();
            // Copies the browser's current layout into the static DialogVisualParameters and
            // persists it under this type's name. Because the cache is static, the next dialog
            // sees these values.
            ViewUnloaded.SubscribeSafe(_ => browserViewModel.SaveDialogVisualParameters(DialogVisualParameters, GetType()), exceptionLogger);

            // The command is enabled only while the list is not loading, an item is selected and
            // no rename is in progress. For example, with loading false, an item selected and
            // renaming true, it stays disabled. Once it has run, it hands off to the list's own
            // Open command.
            OpenSelected = this.WhenAnyValue(
                    x => x.BrowserViewModel.NdItemsListViewModel.IsLoadingDirectoryContent,
                    x => x.BrowserViewModel.NdItemsListViewModel.SelectedItem,
                    x => x.BrowserViewModel.NdItemsListViewModel.HasSelectedItemWithActiveRenamingProcess,
                    (isLoading, item, isRenaming) => !isLoading && item != null && !isRenaming)
                .ToCommand()
                .OnExecuteCompleted(_ => browserViewModel.NdItemsListViewModel.Open.Execute(null));
            // Both commands end the dialog without a document selection. They only set
            // Model.Result to GotoWebApplication or OpenLocalFileDialog.
            OpenWebApp = ReactiveCommand.Create().OnExecuteCompleted(_ => OpenWebBrowser());
            OpenLocalFileDialog = ReactiveCommand.Create().OnExecuteCompleted(_ => OpenLocaly());

            // When the navigation tree populates a local-browser node, the dialog closes with
            // OpenLocalFileDialog instead of browsing that node. SubscribeUISafe delivers the
            // change on the UI thread and logs failures.
            browserViewModel.NavigationTreeViewModel.ObservableForProperty(viewModel => viewModel.PopulatedDirectory)
                .SubscribeUISafe(change => OnSelectedDirectoryChanged(change.Value), exceptionLogger);
            // Only directory content items move the tree to the child with the matching Id. Any
            // other item type is ignored.
            browserViewModel.NdItemsListViewModel.OnDirectorySelected = ReactiveCommandHelper.CreateSyncCommand(item =>
            {
                if (item is DirectoryContentItemViewModel directory) browserViewModel.NavigationTreeViewModel.SelectPopulatedDirectoryChildItem(directory.Model.Id);
            });
            // The selection is cast directly, so any object that is not a
            // SelectedDocumentsDataModel throws here. The tree state is saved only for results
            // listed in dialogResultsForSaveTreeState, and the dialog then closes with the
            // selection.
            browserViewModel.NdItemsListViewModel.ProcessDocuments = ReactiveCommandHelper.CreateSyncCommand(selection =>
            {
                var selectionData = (SelectedDocumentsDataModel)selection;
                if (dialogResultsForSaveTreeState.Contains(selectionData.Result)) exceptionLogger.Process(SaveNavigationTreeState);
                CloseDialog(selectionData);
            });

            // Runs during construction, so the browser already has its splitters, columns and view
            // style before ViewLoaded fires.
            InitializeVisualparameters();
        }

        /// <summary>
        /// Clears the delegates the constructor assigned on the browser's item list, so later list
        /// actions no longer call back into this instance. CloseParentDialog is cleared as well.
        /// </summary>
        public override void Dispose()
        {
            browserViewModel.NdItemsListViewModel.OnDirectorySelected = null;
            browserViewModel.NdItemsListViewModel.ProcessDocuments = null;
            browserViewModel.NdItemsListViewModel.CloseParentDialog = null;
            base.Dispose();
        }

        /// <summary>
        /// Initialize view model for default or custom options
        /// </summary>
        /// <param name="typeFilterItems"></param>
        /// <param name="openButtonText"></param>
        /// <param name="windowTitle"></param>
        /// <param name="enableMultiSelect"></param>
        /// <param name="isSelectionMode"></param>
        /// <param name="includeAttachmentsForVersionOptions"></param>
        /// <param name="shouldConfirmCheckedOutDocuments"></param>
        /// <param name="convertToPdfCheckBoxVisible"></param>
        /// <param name="openAsNewVersionCheckBoxVisible"></param>
        /// <param name="convertToPdf"></param>
        /// <param name="shouldOpenAsNewVersion"></param>
        /// <param name="isConvertToPdfEnabled"></param>
        /// <param name="isOpenAsNewVersionEnabled"></param>
        /// <param name="shouldConfirmSelfCheckedOut"></param>
        /// <param name="checkedOutConfirmationMessage"></param>
        /// <param name="showExtendedDocumentTypesFiltersOnAdvancedSearch"></param>
        /// <param name="showBrowseLocal"></param>
        public void Initialize(string typeFilterItems,
            string openButtonText = "",
            string windowTitle = "",
            bool enableMultiSelect = true,
            bool includeAttachmentsForVersionOptions = true,
            bool isSelectionMode = false,
            bool shouldConfirmCheckedOutDocuments = false,
            bool convertToPdfCheckBoxVisible = false,
            bool openAsNewVersionCheckBoxVisible = false,
            bool convertToPdf = false,
            bool shouldOpenAsNewVersion = false,
            bool isConvertToPdfEnabled = false,
            bool isOpenAsNewVersionEnabled = false,
            bool shouldConfirmSelfCheckedOut = true,
            string checkedOutConfirmationMessage = "",
            bool showExtendedDocumentTypesFiltersOnAdvancedSearch = false,
            bool showBrowseLocal = true)
        {
            // A null or empty argument falls back to a resource string. For example,
            // Initialize("x") gives the default Open caption and OpenTitle title.
            OpenButtonCaption = string.IsNullOrEmpty(openButtonText) ? Properties.Resources.Open : openButtonText;
            DialogTitle = string.IsNullOrEmpty(windowTitle) ? Properties.Resources.OpenTitle : windowTitle;
            ShowConvertToPdfCheckBox = convertToPdfCheckBoxVisible;
            ShowOpenAsNewVersionCheckBox = openAsNewVersionCheckBoxVisible;
            ConvertToPdf = convertToPdf;
            ConvertToPdfEnabled = isConvertToPdfEnabled;
            OpenAsNewVersionEnabled = isOpenAsNewVersionEnabled;
            OpenAsNewVersion = shouldOpenAsNewVersion;
            // The same caption is given to the list and to the version details dialog's apply
            // button, so all three show the same wording.
            browserViewModel.NdItemsListViewModel.OpenButtonCaption = OpenButtonCaption;
            browserViewModel.NdItemsListViewModel.ShouldConfirmCheckedOutDocuments = shouldConfirmCheckedOutDocuments;

            browserViewModel.NdItemsListViewModel.VersionDetailDialogApplyButtonCaption = OpenButtonCaption;
            // Each Initialize clears any search text left over from an earlier use of the shared
            // browser.
            browserViewModel.SearchViewModel.SearchText = string.Empty;
            browserViewModel.SearchViewModel.ShowExtendedDocumentTypesFiltersOnAdvancedSearch = showExtendedDocumentTypesFiltersOnAdvancedSearch;

            // The details panel may have no versions section. In that case the filter and
            // multi-select settings go only to the item list.
            var versionViewModel = browserViewModel.DetailsPanelViewModel.Sections
                .OfType<VersionsSectionViewModel>()
                .FirstOrDefault();

            if (versionViewModel != null)
            {
                versionViewModel.SupportedExtensions = typeFilterItems;
                versionViewModel.IsMultiSelectionEnabled = enableMultiSelect;
            }

            // The filter string is passed unchanged to both the list and the versions section.
            browserViewModel.NdItemsListViewModel.DocumentTypeFilter = typeFilterItems;
            browserViewModel.NdItemsListViewModel.EnableMultiSelect = enableMultiSelect;
            browserViewModel.NdItemsListViewModel.EnableMultiSelectedContextMenu = enableMultiSelect;
            browserViewModel.NdItemsListViewModel.IncludeAttachments = includeAttachmentsForVersionOptions;
            // includeAttachmentsForVersionOptions also chooses the context menu caption and the
            // version dialog title, pairing the attachments wording with attachment inclusion.
            browserViewModel.NdItemsListViewModel.VersionMenuItemCaption = includeAttachmentsForVersionOptions 
                ? Properties.Resources.VersionsAndAttachmentsContextMenuItem : Properties.Resources.VersionsContextmenuOptions;
            browserViewModel.NdItemsListViewModel.VersionDetailsDialogTitle = includeAttachmentsForVersionOptions 
                ? Properties.Resources.VersionsAndAttachmentsCaption : Properties.Resources.ManageVersions;
            browserViewModel.IsSelectionMode = isSelectionMode;
            // Always the opposite of isSelectionMode. In selection mode, the list is not marked as
            // shown on the open dialog.
            browserViewModel.NdItemsListViewModel.IsShownOnOpenDialog = !isSelectionMode;
            // Clears any earlier selection, so OpenSelected starts disabled until the user picks
            // an item again.
            browserViewModel.NdItemsListViewModel.SelectedItem = null;
            browserViewModel.NdItemsListViewModel.ShouldConfirmSelfCheckedOut = shouldConfirmSelfCheckedOut;
            // An empty or null message falls back to the resource text for checked-out documents.
            browserViewModel.NdItemsListViewModel.CheckedOutDocumentsConfirmationMessage = string.IsNullOrEmpty(checkedOutConfirmationMessage) 
                ? Properties.Resources.DocumentCheckedOutConfirmationOpenDialog : checkedOutConfirmationMessage;
            // Set through the property, which writes straight into the navigation tree.
            ShowBrowseLocal = showBrowseLocal;
        }

        private void InitializeVisualparameters()
        {
            // A null result from the adapter falls back to OpenDialogDefault. Either value
            // replaces the static cache for every instance.
            DialogVisualParameters = ndFileExplorerAdapter.LoadDialogViewProperties(GetType().Name) ?? DialogVisualParameters.OpenDialogDefault;
            browserViewModel.SetDialogVisualParameters(DialogVisualParameters);
        }

        /// <summary>
        /// Saves the navigation tree and navigation tree state.
        /// </summary>
        private void SaveNavigationTreeState()
        {
            // Both lookups start from PopulatedDirectory, so this method expects a directory to be
            // populated when it is called.
            var workspaceItemViewModel = BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory.GetParentWorkspace();
            var cabinetItemViewModel = BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory.GetParentCabinet();
            // The workspace is added to recents only when both a parent workspace and a parent
            // cabinet are found. Otherwise this step is skipped, and the recent location is still
            // stored.
            if (workspaceItemViewModel != null && cabinetItemViewModel != null)
            {
                cabinetManagementAdapter.AddWorkspaceToRecent(cabinetItemViewModel.Id, workspaceItemViewModel.Id, null);
            }
            
            // The stored path is built from the browser's address bar items, not from the
            // directory model itself.
            var info =
                new RecentLocationStorageInfo(BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory.Model)
                {
                    Path = PathGeneratorHelper.ConvertPathItemsToSolidPath(browserViewModel.AddressBarItems)
                };
            ndFileExplorerAdapter.UpdateRecentLocation(info, null);
            NavigationSettingsHelper.SaveNavigationLocation(BrowserViewModel.NavigationTreeViewModel.PopulatedDirectory,
                ndFileExplorerAdapter, exceptionLogger);
        }

        private void OnViewLoaded()
        {
            // Settings are read again on every load, so changes made between openings take effect
            // the next time.
            var settings = NavigationSettingsHelper.GetNavigationSettings(adapter, exceptionLogger);

            // Get and set the view type from settings.
            BrowserViewModel.NdItemsListViewModel.WorkspacesViewType = settings.WorkspacesDefaultView;

            // CustomNavigationPath and IgnoreLocationIfPathPresents are read here, so callers must
            // set them before the view loads.
            BrowserViewModel.NavigationTreeViewModel.LoadNavigationItems(settings.WEPPOpenNavigation, settings.WorkspacesNavigationCabinet, CustomNavigationPath, false, IgnoreLocationIfPathPresents);
        }

        /// <summary>
        /// Called when [selected directory changed].
        /// </summary>
        /// <param name="selectedDirectory">The selected directory.</param>
        private void OnSelectedDirectoryChanged(ItemViewModel selectedDirectory)
        {
            // Only a LocalBrowserItemViewModel triggers the switch to the local file dialog. Any
            // other directory type, or null, does nothing.
            var dirLocalBrowser = selectedDirectory as LocalBrowserItemViewModel;
            if (dirLocalBrowser != null)
            {
                OpenLocaly();
            }
        }

        /// <summary>
        /// Opens the locally.
        /// </summary>
        private void OpenLocaly()
        {
            CloseDialog(DialogResult.OpenLocalFileDialog);
        }

        /// <summary>
        /// Opens the web browser.
        /// </summary>
        private void OpenWebBrowser()
        {
            CloseDialog(DialogResult.GotoWebApplication);
        }

        /// <summary>
        /// Closes the view.
        /// </summary>
        private void CloseDialog(SelectedDocumentsDataModel selectionData)
        {
            // Model is replaced before CloseDialogCommand runs with true. exceptionLogger.Process
            // also receives a second delegate that executes CloseDialogCommand with false.
            exceptionLogger.Process(() =>
            {
                Model = selectionData;
                CloseDialogCommand.Execute(true);
            }, () =>
            {
                CloseDialogCommand.Execute(false);
            });

        }

        /// <summary>
        /// Closes the view.
        /// </summary>
        private void CloseDialog(DialogResult dialogResult)
        {
            exceptionLogger.Process(() =>
            {
                // Only Result is overwritten, so any other data already in Model is kept.
                Model.Result = dialogResult;
                CloseDialogCommand.Execute(true);
            }, () =>
            {
                CloseDialogCommand.Execute(false);
            });
        }

        /// <summary>
        /// Only the Ok and FilenameInMemory results cause ProcessDocuments to save the navigation
        /// tree state and recent location.
        /// </summary>
        private readonly DialogResult[] dialogResultsForSaveTreeState =
            {
                DialogResult.Ok,
                DialogResult.FilenameInMemory
            };
    }
}
