/*
 * Holds the state that a document list binds to and wires how that state reacts to changes.
 * Setting PopulatedDirectory, or changing the sort column, starts a load whose result either
 * replaces DirectoryContent and clears the selection, or adds a further portion to it. Changes to
 * SelectedItem, SelectedItems or the selected collection's contents recompute which context menu
 * entries are on and which name editor is active. The context menu handlers turn the selection
 * into FileItemViewModel models and pass them to the adapters for links, e-mails, versions,
 * printing and access. Settings and outward commands such as ProcessDocuments are set from outside
 * through public setters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Helpers;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation;
using ZentaNor.Client.Presentation.ViewModels.ModifyAccess;
using ZentaNor.Client.Presentation.ViewModels.Renaming;
using ZentaNor.Client.Presentation.ViewModels.SecuredLinks;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Rest.Contracts.Enums.V2;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V1;
using ReactiveUI;
using DialogResult = ZentaNor.Client.Common.Contracts.Models.DialogResult;
using StorageItemType = ZentaNor.Client.Common.Contracts.Models.StorageItemType;
using WorkspacesViewTypes = ZentaNor.Client.Common.Contracts.Infrastructure.WorkspacesViewTypes;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The document list of a location: what it shows and has selected, how it loads a location's content, and the
    /// actions of its context menu. The dialog that hosts it is told what was chosen through <see cref="ProcessDocuments" />.
    /// </summary>
    public partial class NdItemsListViewModel
    {
        /// <summary>
        /// Cleared when a version list result arrives and whenever the selection is reset.
        /// </summary>
        private bool hasSelectedItemVersionsBeingLoaded;
        /// <summary>
        /// Stays null until the server's answer arrives. UpdateContextMenuAvailability treats null
        /// as false, so the secured link entry stays off until then.
        /// </summary>
        private bool? deliverSecuredLinkEnabled;

        #region State

        public GridViewSortСolumnInfo CurrentSortColumnInfo
        {
            get { return currentSortСolumnInfo; }
            set
            {
                // The previous value is recorded before every assignment, even one with the same
                // value, in which case both end up equal. ProcessSortProperty uses it to fall back
                // to the last sorted column when the new one has no sort field.
                prevSortСolumnInfo = currentSortСolumnInfo;
                this.RaiseAndSetIfChanged(ref currentSortСolumnInfo, value);
            }
        }

        public List<RepositoryBrowserDetailColumnViewModel> ColumnsToShow
        {
            get { return columnsToShow; }
            set { this.RaiseAndSetIfChanged(ref columnsToShow, value); }
        }

        public bool IsLoadingDirectoryContent
        {
            get { return isLoadingDirectoryContent; }
            set { this.RaiseAndSetIfChanged(ref isLoadingDirectoryContent, value); }
        }

        /// <summary>Gets or sets the extensions (comma separated) of the documents the list shows; empty shows all.</summary>
        public string DocumentTypeFilter
        {
            get { return documentTypeFilter; }
            set { this.RaiseAndSetIfChanged(ref documentTypeFilter, value); }
        }

        public bool ShowDirectoryContentIsNotAvailableOverlayPanel
        {
            get { return showDirectoryContentIsNotAvailableOverlayPanel; }
            set { this.RaiseAndSetIfChanged(ref showDirectoryContentIsNotAvailableOverlayPanel, value); }
        }

        public DirectoryContentIsNotAvailableOverlayPanelViewModel DirectoryContentIsNotAvailableOverlayPanelViewModel => directoryContentIsNotAvailableOverlayPanelViewModel;

        public DirectoryContentItemViewModel SelectedItem
        {
            get { return selectedItem; }
            set { this.RaiseAndSetIfChanged(ref selectedItem, value); }
        }

        public MtObservableCollection<DirectoryContentItemViewModel> SelectedItems
        {
            get { return selectedItems; }
            set { this.RaiseAndSetIfChanged(ref selectedItems, value); }
        }

        /// <summary>
        /// ShowLoadedContent replaces this list with a new one for each fresh load and appends to
        /// it only for a further portion of the same location.
        /// </summary>
        public IReactiveList<DirectoryContentItemViewModel> DirectoryContent
        {
            get { return directoryContent; }
            set { this.RaiseAndSetIfChanged(ref directoryContent, value); }
        }

        /// <summary>Gets or sets the versions of the selected document that its context menu offers (official one first).</summary>
        public ObservableCollection<NdVersion> ExistingVersions
        {
            get { return currentDocumentExistingVersions; }
            set { this.RaiseAndSetIfChanged(ref currentDocumentExistingVersions, value); }
        }

        public bool CanShowContextSubMenu
        {
            get { return canShowContextSubMenu; }
            set { this.RaiseAndSetIfChanged(ref canShowContextSubMenu, value); }
        }

        public bool ContextMenuLoading
        {
            get { return isContextMenuLoading; }
            set { this.RaiseAndSetIfChanged(ref isContextMenuLoading, value); }
        }

        public bool HasSelectedItemVersionsBeingLoaded
        {
            get { return hasSelectedItemVersionsBeingLoaded; }
            set { this.RaiseAndSetIfChanged(ref hasSelectedItemVersionsBeingLoaded, value); }
        }

        /// <summary>Gets or sets the versions and attachments chosen for the selected document (in the versions dialog or menu).</summary>
        public EnvelopeVersionsAndAttachments CheckedVersionsAndAttachmentsForSelectedItem
        {
            get { return checkedVersionsAndAttachmentsForSelectedItem; }
            set { this.RaiseAndSetIfChanged(ref checkedVersionsAndAttachmentsForSelectedItem, value); }
        }

        /// <summary>
        /// The instance is created once and never replaced, so bindings to it stay valid; only its
        /// contents change.
        /// </summary>
        public MtObservableCollection<VersionItemViewModel> VersionsAndAttachmentForRequestedInformation { get; } = new MtObservableCollection<VersionItemViewModel>();

        public EntryNameViewModel SelectedItemNameEditorViewModel
        {
            get { return selectedItemNameEditorViewModel; }
            set { this.RaiseAndSetIfChanged(ref selectedItemNameEditorViewModel, value); }
        }

        /// <summary>Gets or sets the name editor of the list that is in edit mode, if any.</summary>
        public EntryNameViewModel ActiveNameEditorViewModel
        {
            get { return activeNameEditorViewModel; }
            set { this.RaiseAndSetIfChanged(ref activeNameEditorViewModel, value); }
        }

        public bool HasSelectedItemWithActiveRenamingProcess
        {
            get { return hasSelectedItemWithActiveRenamingProcess; }
            set { this.RaiseAndSetIfChanged(ref hasSelectedItemWithActiveRenamingProcess, value); }
        }

        /// <summary>
        /// Turning this off does not trim the selection by itself; HandleMultiSelect(false) cuts a
        /// multi-selection down to SelectedItem.
        /// </summary>
        public bool EnableMultiSelect
        {
            get { return enableMultiSelect; }
            set { this.RaiseAndSetIfChanged(ref enableMultiSelect, value); }
        }

        /// <summary>
        /// This property raises no change notification and is read only by
        /// UpdateContextMenuAvailability, so a new value takes effect at the next selection change.
        /// </summary>
        public bool EnableMultiSelectedContextMenu { get; set; }

        public WorkspacesViewTypes WorkspacesViewType
        {
            get { return workspacesViewType; }
            set { this.RaiseAndSetIfChanged(ref workspacesViewType, value); }
        }

        public bool IncludeAttachments
        {
            get { return includeAttachments; }
            set { this.RaiseAndSetIfChanged(ref includeAttachments, value); }
        }

        /// <summary>Gets or sets the location whose content the list shows; setting it loads that content.</summary>
        public ItemViewModel PopulatedDirectory
        {
            get { return populatedDirectory; }
            set { this.RaiseAndSetIfChanged(ref populatedDirectory, value); }
        }

        public bool IsShownOnOpenDialog
        {
            get { return isShownOnOpenDialog; }
            set { this.RaiseAndSetIfChanged(ref isShownOnOpenDialog, value); }
        }

        public bool ShownEmailOperationMenuItems
        {
            get { return shownEmailOperationMenuItems; }
            set { this.RaiseAndSetIfChanged(ref shownEmailOperationMenuItems, value); }
        }

        public bool IsDeliverSecuredLinkEnabled
        {
            get { return isDeliverSecuredLinkEnabled; }
            set { this.RaiseAndSetIfChanged(ref isDeliverSecuredLinkEnabled, value); }
        }

        public FolderContentViewStyle FolderContentViewStyle
        {
            get { return folderContentViewStyle; }
            set { this.RaiseAndSetIfChanged(ref folderContentViewStyle, value); }
        }

        /// <summary>
        /// UpdateContextMenuAvailability sets this flag and the menu flags after it (all except
        /// IsNavigationEnabled) from the current selection. A value set from outside lasts only
        /// until the selection next changes.
        /// </summary>
        public bool IsSingleDocumentContextMenuAvailable
        {
            get { return isSingleDocumentContextMenuAvailable; }
            set { this.RaiseAndSetIfChanged(ref isSingleDocumentContextMenuAvailable, value); }
        }

        public bool IsSingleContainerContextMenuAvailable
        {
            get { return isSingleContainerContextMenuAvailable; }
            set { this.RaiseAndSetIfChanged(ref isSingleContainerContextMenuAvailable, value); }
        }

        public bool IsSingleEmailContextMenuAvailable
        {
            get { return isSingleEmailContextMenuAvailable; }
            set { this.RaiseAndSetIfChanged(ref isSingleEmailContextMenuAvailable, value); }
        }

        public bool ShowMultipleDocumentsContextMenuItems
        {
            get { return showMultipleDocumentsContextMenuItems; }
            set { this.RaiseAndSetIfChanged(ref showMultipleDocumentsContextMenuItems, value); }
        }

        public bool ShowOpenDialogMultipleDocumentsContextMenuItems
        {
            get { return showOpenDialogMultipleDocumentsContextMenuItems; }
            set { this.RaiseAndSetIfChanged(ref showOpenDialogMultipleDocumentsContextMenuItems, value); }
        }

        public bool IsVersionsAndAttachmentsEnabled
        {
            get { return isVersionsAndAttachmentsEnabled; }
            set { this.RaiseAndSetIfChanged(ref isVersionsAndAttachmentsEnabled, value); }
        }

        public bool IsOpenVersionMenuItemEnabled
        {
            get { return isOpenVersionMenuItemEnabled; }
            set { this.RaiseAndSetIfChanged(ref isOpenVersionMenuItemEnabled, value); }
        }

        /// <summary>Gets or sets whether opening a container of the list navigates into it.</summary>
        public bool IsNavigationEnabled
        {
            get { return isNavigationEnabled; }
            set { this.RaiseAndSetIfChanged(ref isNavigationEnabled, value); }
        }

        public bool IsPrintContextMenuAvailable
        {
            get { return isPrintContextMenuAvailable; }
            set { this.RaiseAndSetIfChanged(ref isPrintContextMenuAvailable, value); }
        }

        public bool IsLockMenuItemVisible
        {
            get { return isLockMenuItemVisible; }
            set { this.RaiseAndSetIfChanged(ref isLockMenuItemVisible, value); }
        }

        public bool IsUnlockMenuItemVisible
        {
            get { return isUnlockMenuItemVisible; }
            set { this.RaiseAndSetIfChanged(ref isUnlockMenuItemVisible, value); }
        }

        #endregion

        #region Settings of the hosting dialog

        public bool AllowContainerSelection { get; set; }

        /// <summary>
        /// ShouldShowCheckoutConfirmationDialog asks for confirmation only when this is on and
        /// IsCheckedOutDocumentsConfirmed is off.
        /// </summary>
        public bool ShouldConfirmCheckedOutDocuments { get; set; }

        /// <summary>
        /// When this is off, documents checked out by the current user do not call for
        /// confirmation; only documents checked out by others do.
        /// </summary>
        public bool ShouldConfirmSelfCheckedOut { get; set; }

        public bool ShouldConfirmDocumentContentActuality { get; set; }

        /// <summary>
        /// HandleSelectionContextChanges clears this and IsDocumentContentActualityConfirmed, so a
        /// confirmation holds only for the selection it was given for.
        /// </summary>
        public bool IsCheckedOutDocumentsConfirmed { get; set; }

        public bool IsDocumentContentActualityConfirmed { get; set; }

        public string CheckedOutDocumentsConfirmationMessage { get; set; }

        public bool ShowWarningForDocumentsWhichCanNotBeConvertedToPdf { get; set; }

        public bool ShowOpenContextMenuItem { get; set; }

        /// <summary>
        /// Defaults to true, so the e-mail entries are offered unless the host turns them off.
        /// </summary>
        public bool ShowEmailProducingMenuItems { get; set; } = true;

        public string OpenButtonCaption { get; set; }

        public string VersionDetailDialogApplyButtonCaption { get; set; }

        public string VersionDetailsDialogTitle { get; set; }

        public string VersionMenuItemCaption { get; set; }

        public CustomColumnsViewType CustomColumnsViewType { get; set; }

        /// <summary>Gets or sets the widths of the attribute columns, by column name (kept between sessions).</summary>
        public Dictionary<string, int> AttributesColumnSizes { get; set; }

        /// <summary>Gets or sets what creates the e-mail once the secured links dialog is closed (null: the dialog creates it).</summary>
        public Action<SecuredLinkWindowViewModel> DeferredSecuredLinksEmailCreationAction { get; set; }

        /// <summary>Gets or sets what opens a container of the list (the host navigates to it).</summary>
        public ReactiveCommand<object> OnDirectorySelected { get; set; }

        /// <summary>Gets or sets what takes the chosen documents (a <see cref="SelectedDocumentsDataModel" />).</summary>
        public ReactiveCommand<object> ProcessDocuments { get; set; }

        public ReactiveCommand<object> CloseParentDialog { get; set; }

        #endregion

        #region Commands

        public ReactiveCommand<object> ViewLoaded { get; private set; }

        public ReactiveCommand<object> ViewUnloaded { get; private set; }

        /// <summary>Gets the command told the item type of each newly selected item.</summary>
        public ReactiveCommand<object> DocumentSelectedCommand { get; private set; }

        public ReactiveCommand<object> Open { get; private set; }

        public ReactiveCommand<object> OpenVersions { get; private set; }

        public ReactiveCommand<object> OpenAsNewDocument { get; private set; }

        public ReactiveCommand<object> Print { get; private set; }

        public ReactiveCommand<object> OpenAsReadOnly { get; private set; }

        public ReactiveCommand<object> OpenAsNewVersionCommand { get; private set; }

        public ReactiveCommand<object> RespondEmailCommand { get; private set; }

        public ReactiveCommand<object> ClearVersions { get; private set; }

        public ReactiveCommand<object> ContextMenuOpened { get; private set; }

        public ReactiveCommand<object> ContextMenuClosed { get; private set; }

        public ReactiveCommand<object> ContextMenuVersionClick { get; private set; }

        public ReactiveCommand<object> OpenDetailVersionsDialog { get; private set; }

        public ReactiveCommand<object> LoadVersionsToContextMenu { get; private set; }

        public ReactiveCommand<object> GetLink { get; private set; }

        public ReactiveCommand<object> CopyID { get; private set; }

        public ReactiveCommand<object> EmailCopy { get; private set; }

        public ReactiveCommand<object> EmailCopyAndLink { get; private set; }

        public ReactiveCommand<object> SecuredLink { get; private set; }

        public ReactiveCommand<object> EmailLink { get; private set; }

        public ReactiveCommand<object> ShowEditProfileDialogDialogCommand { get; private set; }

        public ReactiveCommand<object> ShowModifyAccess { get; private set; }

        public ReactiveCommand<object> LockDocumentCommand { get; private set; }

        public ReactiveCommand<object> UnlockDocumentCommand { get; private set; }

        /// <summary>Gets the command told the new profile of the selected document once it is edited.</summary>
        public ReactiveCommand<object> SelectedDocumentProfileAttributesChanged { get; private set; }

        /// <summary>Gets the command told the model of a document whose lock changed.</summary>
        public ReactiveCommand<object> SelectedDocumentLockedStatusChanged { get; private set; }

        /// <summary>Gets the command told the model of a container renamed in the list.</summary>
        public ReactiveCommand<object> ContainerRenamedCommand { get; private set; }

        /// <summary>Gets the command told the model of a document whose versions changed.</summary>
        public ReactiveCommand<object> VersionsChanged { get; private set; }

        #endregion

        #region Columns

        /// <summary>
        /// Starts from a copy of the stored widths, so AttributesColumnSizes itself is left
        /// unchanged, then overwrites the entries of the columns currently shown with their widths
        /// truncated to int. Columns that are not shown keep their stored width. Example: stored
        /// {Name: 120, Author: 80} with Name shown at 150.7 gives {Name: 150, Author: 80}. Null
        /// stored sizes or null columns count as empty.
        /// </summary>
        public Dictionary<string, int> GetActualColumnsSize()
        {
            var sizes = new Dictionary<string, int>(AttributesColumnSizes ?? new Dictionary<string, int>());
            foreach (var column in ColumnsToShow ?? new List<RepositoryBrowserDetailColumnViewModel>())
            {
                sizes[column.Key] = (int)column.Width;
            }

            return sizes;
        }

        /// <summary>
        /// Adds a path column only for search results and virtual containers, where items come from
        /// different places. The saved column settings come first; when that call yields no result,
        /// ToResult(null) gives null and the defaults for the view are used instead. If both are
        /// null, no columns are shown. Each column reads its width from AttributesColumnSizes, and
        /// the version column type is always the official version.
        /// </summary>
        private List<RepositoryBrowserDetailColumnViewModel> GetColumnsToDisplay(ItemViewModel directory)
        {
            var includePathColumn = directory is SearchItemViewModel || directory?.IsRenviDexVirtualContainer == true;
            var versionColumnType = VersionCustomColumnType.OfficialVersion;
            var columns = ndFileExplorerAdapter.GetColumnsSettingForView(CustomColumnsViewType, versionColumnType, includePathColumn)
                .ToResult(null) ?? ndFileExplorerAdapter.GetDefaultColumnsForView(CustomColumnsViewType, versionColumnType, includePathColumn);

            return (columns ?? new List<CustomProfileColumnInfo>())
                .Select(column => new RepositoryBrowserDetailColumnViewModel(column, AttributesColumnSizes))
                .ToList();
        }

        /// <summary>Tells whether the location's content is asked for in order (by the current column, else by name).</summary>
        private bool ProcessSortProperty(ItemViewModel directory)
        {
            // A location whose children cannot be sorted is loaded unsorted, and the sort state is
            // left untouched.
            if (!directory.IsChildItemsSortable)
            {
                return false;
            }

            // Restores the previous column only if the current one has no sort field, the previous
            // one had one, and that field is still among the shown columns; null columns never
            // allow a restore. The assignment raises a CurrentSortColumnInfo change, but the sort
            // observer ignores it while IsLoadingDirectoryContent is true.
            if (CurrentSortColumnInfo?.SortField == null && prevSortСolumnInfo?.SortField != null && ColumnsToShow?.Any(column => column.SortField == prevSortСolumnInfo.SortField) == true)
            {
                CurrentSortColumnInfo = prevSortСolumnInfo;
            }

            return true;
        }

        #endregion

        #region Loading the content

        private void ConfigureLoadContentObservers()
        {
            // A fresh, empty selection collection. Code that replaces the collection later must
            // also keep the selection observers in mind, since they react to SelectedItems being
            // replaced.
            SelectedItems = new MtObservableCollection<DirectoryContentItemViewModel>();

            // A null location is ignored, so clearing PopulatedDirectory leaves the old content
            // shown. For any other location, the busy flag is set and the overlay is hidden before
            // loading starts. Switch drops the result of an earlier load once a newer location is
            // set, so only the latest location's content reaches ShowLoadedContent.
            this.WhenAnyValue(viewModel => viewModel.PopulatedDirectory)
                .Where(directory => directory != null)
                .Do(_ =>
                {
                    IsLoadingDirectoryContent = true;
                    ShowDirectoryContentIsNotAvailableOverlayPanel = false;
                })
                .Select(directory => LoadDirectoryContent(false, true, directory))
                .Switch()
                .SubscribeUISafe(ShowLoadedContent, exceptionLogger)
                .DisposeWith(this);

            // Skip(1) drops the value that WhenAnyValue emits on subscribing, so only real sort
            // changes reload. A change made while there is no location, or while a load runs, is
            // dropped rather than queued. Unlike a location change, this reload leaves the overlay
            // as it is until the result arrives.
            this.WhenAnyValue(viewModel => viewModel.CurrentSortColumnInfo)
                .Skip(1)
                .Where(_ => PopulatedDirectory != null && !IsLoadingDirectoryContent)
                .Do(_ => IsLoadingDirectoryContent = true)
                .Select(_ => LoadDirectoryContent(false, true, PopulatedDirectory))
                .Switch()
                .SubscribeUISafe(ShowLoadedContent, exceptionLogger)
                .DisposeWith(this);
        }

        /// <summary>Loads the location's content on the pool; unsubscribing cancels the loading.</summary>
        private IDisposable CreateLoadDirectoryObservable(IObserver<LoadDirectoryContentResult> observer, ItemViewModel directory, bool sort, bool isResultOfLoadingNewPortionOfItems)
        {
            // Each subscription gets its own token source and operation id, so concurrent loads of
            // different locations never share cancellation.
            var cancellationTokenSource = new CancellationTokenSource();
            var operationId = Guid.NewGuid().ToString();
            var token = cancellationTokenSource.Token;

            // The token source itself is passed to the loading method, not just its token. A token
            // already cancelled before the task starts makes the task end as canceled without
            // running.
            Task.Run(() => LoadDirectoryContent(directory, sort, operationId, cancellationTokenSource, isResultOfLoadingNewPortionOfItems), token)
                .ContinueWith(task =>
                {
                    // The token is checked as well as the task state, so a load cancelled after it
                    // finished still sends nothing. In both cases the observer receives neither a
                    // value nor a completion.
                    if (task.IsCanceled || token.IsCancellationRequested)
                    {
                        return;
                    }

                    if (task.IsFaulted)
                    {
                        // A single inner exception is unwrapped, so the observer sees the real
                        // error type. Several are passed on as the AggregateException.
                        observer.OnError(task.Exception.InnerExceptions.Count == 1 ? task.Exception.InnerException : task.Exception);
                        return;
                    }

                    // Exactly one result is sent and then the sequence completes, so each
                    // subscription yields at most one LoadDirectoryContentResult.
                    observer.OnNext(task.Result);
                    observer.OnCompleted();
                }, TaskScheduler.Default);

            // Disposing the subscription, for example when Switch moves on to a newer load,
            // cancels the token. The ObjectDisposedException catch covers a source that the
            // loading has already disposed.
            return Disposable.Create(() =>
            {
                try
                {
                    cancellationTokenSource.Cancel();
                }
                catch (ObjectDisposedException)
                {
                    // the loading is over and has released it
                }
            });
        }

        private void ShowLoadedContent(LoadDirectoryContentResult result)
        {
            // The busy flag is cleared first, even for a failed load, so a later sort change is no
            // longer blocked by the sort observer's loading check.
            IsLoadingDirectoryContent = false;

            // On failure, the content is emptied and the overlay shows the exception message. The
            // columns and the selection collection are left as they were.
            if (result.LoadingException != null)
            {
                DirectoryContent = new ReactiveList<DirectoryContentItemViewModel>();
                directoryContentIsNotAvailableOverlayPanelViewModel.BuildPanelContent(result.LoadingException.Message, null);
                ShowDirectoryContentIsNotAvailableOverlayPanel = true;
                return;
            }

            // A result without columns keeps the current columns, for example when only a further
            // portion of items arrives.
            if (result.ColumnsToShowForDirectory != null)
            {
                ColumnsToShow = result.ColumnsToShowForDirectory;
            }

            var items = result.ContentItems ?? new List<DirectoryContentItemViewModel>();
            // A further portion is appended only when a list already exists; otherwise it is
            // treated like a fresh load. A fresh load clears the selection before replacing the
            // list, so no selected item points into content that is no longer shown.
            if (result.IsResultOfLoadingNewPortionOfItems && DirectoryContent != null)
            {
                DirectoryContent.AddRange(items);
            }
            else
            {
                SelectedItems?.Clear();
                SelectedItem = null;
                DirectoryContent = new ReactiveList<DirectoryContentItemViewModel>(items);
            }

            // The overlay appears only for empty content that has either access request info or a
            // search as its location. Example: an empty ordinary folder without access info shows
            // an empty list and no overlay, while an empty search shows the overlay message.
            ShowDirectoryContentIsNotAvailableOverlayPanel = DirectoryContent.Count == 0
                && PopulatedDirectory != null
                && (result.GrantAccessRequestInfo != null || PopulatedDirectory is SearchItemViewModel);
            if (ShowDirectoryContentIsNotAvailableOverlayPanel)
            {
                directoryContentIsNotAvailableOverlayPanelViewModel.BuildMessageForDirectory(PopulatedDirectory, result.GrantAccessRequestInfo);
            }
        }

        /// <summary>Gets how to ask for access to a location that shows nothing, when the server has a way to ask.</summary>
        private GrantAccessRequestInfo GetDirectoryGrantAccessRequestInfoIfNeeded(IEnumerable<DirectoryContentItemViewModel> items, ItemViewModel directory)
        {
            // The server is asked only for an empty container with a model. Non-empty content, a
            // missing model or a non-container location gives null without a call. A failed call
            // also gives null through ToResult(null), and then no overlay is shown.
            if (items.Any() || directory?.Model == null || !StorageItemInfo.IsNdContainerItem(directory.Model.ItemType))
            {
                return null;
            }

            return echoingServiceAdapter.GetGrantAccessRequestInfo(directory.Id).ToResult(null);
        }

        #endregion

        #region Selection

        private void HandleMultiSelect(bool isMultiSelectEnabled)
        {
            // Only turning multi-select off with more than one selected item changes anything;
            // turning it on keeps the selection. The kept item is SelectedItem, and if that is
            // null the selection ends up empty.
            if (!isMultiSelectEnabled && SelectedItems?.Count > 1)
            {
                var keptItem = SelectedItem;
                SelectedItems.Clear();
                if (keptItem != null)
                {
                    SelectedItems.Add(keptItem);
                }
            }
        }

        /// <summary>A chosen version applies to the selection it was chosen for only.</summary>
        private void HandleSelectionContextChanges(object _)
        {
            // The argument is ignored; any change of the selection's context discards the chosen
            // versions and both confirmations.
            CheckedVersionsAndAttachmentsForSelectedItem = null;
            IsCheckedOutDocumentsConfirmed = false;
            IsDocumentContentActualityConfirmed = false;
        }

        private void HandleResetSelectedItemOrSelectedItems(IObservedChange<NdItemsListViewModel, DirectoryContentItemViewModel> change)
        {
            // Clears the version and menu state of the previous selection, so a context menu never
            // shows the versions of an item that is no longer selected. The change argument is not
            // read.
            ExistingVersions = null;
            CanShowContextSubMenu = false;
            ContextMenuLoading = false;
            HasSelectedItemVersionsBeingLoaded = false;
            SelectedItemNameEditorViewModel = null;
        }

        private void ConfigureContextMenuObservers(IObservable<object> selectedItemsCollectionChanged)
        {
            // WhenAnyValue emits on subscribing, so the menu flags are computed once right away.
            // After that they are recomputed when the item, the collection instance or the
            // collection's contents change.
            Observable.Merge(
                    this.WhenAnyValue(viewModel => viewModel.SelectedItem).Select(_ => (object)null),
                    this.WhenAnyValue(viewModel => viewModel.SelectedItems).Select(_ => (object)null),
                    selectedItemsCollectionChanged)
                .SubscribeUISafe(_ => UpdateContextMenuAvailability(), exceptionLogger)
                .DisposeWith(this);

            // Only items with a model are reported; clearing the selection reports nothing.
            this.WhenAnyValue(viewModel => viewModel.SelectedItem)
                .Where(item => item?.Model != null)
                .SubscribeSafe(item => DocumentSelectedCommand.Execute(item.Model.ItemType), exceptionLogger)
                .DisposeWith(this);

            // Observable.Start runs the server query off the calling thread. Once it answers, the
            // stored value is set and the menu flags are recomputed, since any earlier computation
            // saw null.
            Observable.Start(() => echoingServiceAdapter.GetDeliverSecuredLinkEnabled())
                .SubscribeUISafe(enabled =>
                {
                    deliverSecuredLinkEnabled = enabled;
                    UpdateContextMenuAvailability();
                }, exceptionLogger)
                .DisposeWith(this);
        }

        private void UpdateContextMenuAvailability()
        {
            // Files without a model are left out of files but still count in selection. That is
            // why comparisons between files.Count and selection.Count treat such items like
            // containers.
            var selection = GetSelection();
            var files = selection.OfType<FileItemViewModel>().Where(file => file.Model != null).ToList();
            // singleFile is set only when exactly one item is selected and that item is a file
            // with a model.
            var singleFile = selection.Count == 1 ? files.FirstOrDefault() : null;
            // Example: one selected "a.msg" file, if IsMessageExtension accepts "msg", turns the
            // e-mail menu on and the single document menu off.
            var isEmail = singleFile != null && FileExtensionHelper.IsMessageExtension(singleFile.Model.Extension);

            IsSingleDocumentContextMenuAvailable = singleFile != null && !isEmail;
            IsSingleEmailContextMenuAvailable = isEmail;
            IsSingleContainerContextMenuAvailable = selection.Count == 1 && selection[0] is NdContainerContentItemViewModel;
            // Example: two files and one container selected give files.Count 2 and selection.Count
            // 3. The multiple-document entries then show when EnableMultiSelectedContextMenu is
            // on, but versions, print and secured link stay off because not every selected item is
            // a file.
            ShowMultipleDocumentsContextMenuItems = EnableMultiSelectedContextMenu && files.Count > 1;
            ShowOpenDialogMultipleDocumentsContextMenuItems = ShowMultipleDocumentsContextMenuItems && IsShownOnOpenDialog;
            IsVersionsAndAttachmentsEnabled = singleFile != null || (EnableMultiSelect && files.Count > 1 && files.Count == selection.Count);
            // Opening a specific version is only offered when the document has more than one
            // version to choose from.
            IsOpenVersionMenuItemEnabled = singleFile != null && singleFile.VersionsCount > 1;
            IsPrintContextMenuAvailable = files.Count > 0 && files.Count == selection.Count;
            IsDeliverSecuredLinkEnabled = deliverSecuredLinkEnabled == true && files.Count > 0 && files.Count == selection.Count;

            // The lock entries depend on the single document's state; any other selection hides
            // both.
            if (singleFile != null)
            {
                UpdateLockMenuItems(singleFile);
            }
            else
            {
                IsLockMenuItemVisible = false;
                IsUnlockMenuItemVisible = false;
            }
        }

        /// <summary>Gets the selected items: the multi-selection when there is one, else the selected item.</summary>
        private List<DirectoryContentItemViewModel> GetSelection()
        {
            // A non-empty multi-selection wins over SelectedItem. The list returned is a copy, so
            // callers can iterate over it while the selection changes.
            if (SelectedItems?.Count > 0)
            {
                return SelectedItems.ToList();
            }

            return SelectedItem != null ? new List<DirectoryContentItemViewModel> { SelectedItem } : new List<DirectoryContentItemViewModel>();
        }

        private bool ShouldShowCheckoutConfirmationDialog(IEnumerable<FileItemViewModel> selectedFiles)
        {
            // Example: with confirmation on, not yet confirmed and ShouldConfirmSelfCheckedOut
            // off, a selection whose only checked-out file is checked out by the user needs no
            // dialog, while one checked out by someone else does. Null files or models count as
            // not checked out.
            return ShouldConfirmCheckedOutDocuments
                && !IsCheckedOutDocumentsConfirmed
                && selectedFiles.Any(file => file?.Model?.IsCheckedOut == true && (ShouldConfirmSelfCheckedOut || !file.Model.SelfCheckedout));
        }

        #endregion

        #region Renaming

        private void ConfigureItemRenamingObservers(IObservable<object> selectedItemsCollectionChanged)
        {
            // Rebuilds the editors on every change of SelectedItem or the selected collection's
            // contents.
            Observable.Merge(
                    this.WhenAnyValue(viewModel => viewModel.SelectedItem).Select(_ => (object)null),
                    selectedItemsCollectionChanged)
                .SubscribeUISafe(_ => UpdateSelectedNameEditors(), exceptionLogger)
                .DisposeWith(this);

            // Switch follows only the flags of the editor that is current; a null editor gives
            // false. A selection with a renaming in progress counts as active, but
            // ActiveNameEditorViewModel is set only while the editor is actually in edit mode.
            this.WhenAnyValue(viewModel => viewModel.SelectedItemNameEditorViewModel)
                .Select(editor => editor == null
                    ? Observable.Return(false)
                    : editor.WhenAnyValue(vm => vm.IsInEditMode, vm => vm.IsRenamingInProgress, (isInEditMode, isRenaming) => isInEditMode || isRenaming))
                .Switch()
                .SubscribeUISafe(isActive =>
                {
                    HasSelectedItemWithActiveRenamingProcess = isActive;
                    ActiveNameEditorViewModel = SelectedItemNameEditorViewModel?.IsInEditMode == true ? SelectedItemNameEditorViewModel : null;
                }, exceptionLogger)
                .DisposeWith(this);
        }

        private void UpdateSelectedNameEditors()
        {
            var selection = GetSelection();
            // The file editors are rebuilt from scratch, so each selected file with an editor
            // appears once, and files no longer selected drop out.
            selectedFileNameEditors.Clear();
            foreach (var file in selection.OfType<FileItemViewModel>().Where(file => file.EntryNameViewModel != null))
            {
                selectedFileNameEditors.Add(file.EntryNameViewModel);
            }

            // The container rename subscription is disposed before anything else, so only the
            // container that is selected now has its finished renames handled.
            selectedContainerRenamingFinishedSubscriptionDisposable?.Dispose();
            selectedContainerRenamingFinishedSubscriptionDisposable = null;

            var single = selection.Count == 1 ? selection[0] : null;
            if (single is NdContainerContentItemViewModel container && container.EntryNameViewModel != null)
            {
                SelectedItemNameEditorViewModel = container.EntryNameViewModel;
                // The filter passes a finish notification only when OriginalName and Name are
                // equal by ordinal comparison. The subscriber then copies that name onto the list
                // item and tells ContainerRenamedCommand the container's model.
                selectedContainerRenamingFinishedSubscriptionDisposable = container.EntryNameViewModel.RenamingFinishedCommand
                    .Where(editor => editor != null && string.Equals(editor.OriginalName, editor.Name, StringComparison.Ordinal))
                    .SubscribeUISafe(editor =>
                    {
                        container.Name = editor.Name;
                        ContainerRenamedCommand.Execute(container.Model);
                    }, exceptionLogger);
            }
            else
            {
                // A single file gets its own editor. No selection, several items or an item
                // without an editor give null, which ends the renaming state through the editor
                // observer.
                SelectedItemNameEditorViewModel = (single as FileItemViewModel)?.EntryNameViewModel;
            }
        }

        /// <summary>Shows the new name of a container renamed elsewhere (the navigation tree).</summary>
        public void ActualizeContainerName(StorageItemInfo containerInfo)
        {
            // Nothing to update without a container or before any content has loaded.
            if (containerInfo == null || DirectoryContent == null)
            {
                return;
            }

            // Containers are matched by Id, so every shown entry of that container is renamed. The
            // editor's original name is updated too, so a later rename in the list starts from the
            // new name.
            foreach (var item in DirectoryContent.Where(item => item.IsContainer && item.Model?.Id == containerInfo.Id).ToList())
            {
                item.Name = containerInfo.Name;
                (item as NdContainerContentItemViewModel)?.EntryNameViewModel?.UpdateOriginalName(containerInfo.Name);
            }
        }

        #endregion

        #region Handlers

        private void ViewLoadedHandler(object _)
        {
            OnViewLoaded();
        }

        private void ViewUnloadedHandler(object _)
        {
            OnViewUnloaded();
        }

        /// <summary>
        /// A container is opened by navigating into it, and only when IsNavigationEnabled is on.
        /// When navigation is off, nothing happens, and the container is never opened as a
        /// document. Anything that is not a container goes to OpenDocumentHandler.
        /// </summary>
        private void HandleOpen(DirectoryContentItemViewModel item)
        {
            var directory = GetDirectoryForOpening(item);
            if (directory != null && directory.IsContainer)
            {
                if (IsNavigationEnabled)
                {
                    OnDirectorySelected?.Execute(directory);
                }

                return;
            }

            OpenDocumentHandler();
        }

        private void HandleOpenVersions(object _)
        {
            // With multi-select on and more than one selected file, the multi-document selection
            // is used; in every other case the single document's versions window opens.
            if (EnableMultiSelect && SelectedItems?.OfType<FileItemViewModel>().Count() > 1)
            {
                OpenMultiDocumentsAndAttachmentsSelection();
                return;
            }

            OpenVersionsDetailsWindow();
        }

        private void OpenVersionsDetailDialogHandler(object _)
        {
            OpenVersionsDetailsWindow();
        }

        private void HandleOpenAsNewDocument(object _)
        {
            OpenAsNewDocumentHandler();
        }

        /// <summary>
        /// The command argument is ignored and the documents are chosen again here. A null choice
        /// means nothing is printed.
        /// </summary>
        private void HandlePrint(IEnumerable<DirectoryContentItemViewModel> _)
        {
            var documentsForPrinting = SelectDocumentForPrinting();
            if (documentsForPrinting != null)
            {
                PrintHandler(documentsForPrinting);
            }
        }

        private void HandleOpenAsReadOnly(object _)
        {
            OpenDocumentVersion(DialogResult.ReadOnly);
        }

        private void HandleOpenAsNewVersion(object _)
        {
            OpenDocumentVersion(DialogResult.OpenAsNewVersion);
        }

        private void HandleRespondEmail(object responseType)
        {
            // Only SelectedItem is used, so with a multi-selection the reply goes to that one
            // item. An item without a model does nothing.
            var email = SelectedItem as FileItemViewModel;
            if (email?.Model == null)
            {
                return;
            }

            var documentInfo = ndFileExplorerAdapter.GetDocumentInfo(email.Model.Id, email.Model.Version).ToResultOrException();
            echoingServiceAdapter.RespondEmail(documentInfo, ToEmailResponseType(responseType));
        }

        private static EmailResponseType ToEmailResponseType(object parameter)
        {
            if (parameter is EmailResponseType responseType)
            {
                return responseType;
            }

            // Accepts the enum value itself or its name in any letter case; anything else,
            // including null, gives Reply. Example: the string "reply" parses to Reply, and null
            // becomes a null string that fails parsing, so the result is Reply too. Enum.TryParse
            // also accepts numeric strings, even for numbers with no named member.
            return Enum.TryParse(parameter?.ToString(), true, out EmailResponseType parsed) ? parsed : EmailResponseType.Reply;
        }

        private void ContextMenuOpenedHandler(object _)
        {
            // The submenu is hidden until the versions are known. Selections other than a file
            // with a model leave it hidden and never set the loading flag.
            CanShowContextSubMenu = false;
            if (SelectedItem is FileItemViewModel file && file.Model != null)
            {
                ContextMenuLoading = true;
                // A count of 0 means the versions have not been loaded for this item yet, so they
                // are fetched and HandleLoadVersionResult finishes the work. Otherwise the
                // versions already held are reused, and the submenu shows only if there are any.
                if (file.CurrentVersionsAndAttachmentsCount == 0)
                {
                    ExistingVersions = null;
                    LoadVersionsToContextMenu.Execute(null);
                }
                else
                {
                    ContextMenuLoading = false;
                    CanShowContextSubMenu = ExistingVersions?.Count > 0;
                }
            }
        }

        private void ContextMenuClosedHandler(object _)
        {
            ContextMenuLoading = false;
        }

        private void HandleLoadVersionResult(Tuple<OperationResult<NdVersionList>, Exception> result)
        {
            HasSelectedItemVersionsBeingLoaded = false;
            var versions = result.Item1;
            // A failed call, an empty result or an exception ends the loading without changing the
            // count; only an exception is logged.
            if (versions == null || !versions.HasResult || result.Item2 != null)
            {
                ContextMenuLoading = false;
                if (result.Item2 != null)
                {
                    exceptionLogger.Log(result.Item2, true, false);
                }

                return;
            }

            if (SelectedItem != null)
            {
                // The count is stored on the item so that the next menu opening reuses the
                // versions instead of loading them again.
                SelectedItem.CurrentVersionsAndAttachmentsCount = versions.Result.Items?.Count ?? 0;
            }

            // The versions reach the menu only if one of them is official; otherwise the menu is
            // given null.
            SetDocumentVersionToContextMenu(versions.Result.Items?.Any(version => version.IsOfficial) == true ? versions.Result : null);
        }

        /// <summary>Opens the version chosen in the context menu.</summary>
        private void HandleContextMenuVersionClick(object parameter)
        {
            // Clicks whose parameter is not a version, or that come while no file is selected, are
            // ignored.
            var version = parameter as NdVersion;
            var file = SelectedItem as FileItemViewModel;
            if (version == null || file == null)
            {
                return;
            }

            // The clicked version becomes the only chosen version, tied to the selected file and
            // the current document type filter.
            SetSelectedVersionsAndAttachments(new[] { new VersionItemViewModel(version, file, DocumentTypeFilter) }, null, false);
        }

        private void HandleGetLink(object _)
        {
            CopyLinkToClipBoard();
        }

        private void HandleCopyID(object _)
        {
            CopyIdToClipboard();
        }

        private void HandleEmailLink(object _)
        {
            // Nothing happens when no selected item is a file with a model.
            var links = GetSelectedDocumentLinks();
            if (links.Count > 0)
            {
                echoingServiceAdapter.CreateEmailWithDocumentsLinks(links);
            }
        }

        private void HandleEmailCopy(object _)
        {
            var attachments = GetSelectedDocumentAttachments();
            if (attachments.Count > 0)
            {
                echoingServiceAdapter.CreateEmailWithDocumentsAttachments(attachments);
            }
        }

        private void HandleEmailCopyAndLink(object _)
        {
            var attachments = GetSelectedDocumentAttachments();
            // Links are made for every selected file, but attachments only for the files that
            // passed the rule check. A file that failed the check can therefore still go out as a
            // link.
            if (attachments.Count > 0)
            {
                echoingServiceAdapter.CreateEmailWithDocumentsAttachmentsAndLinks(attachments, GetSelectedDocumentLinks());
            }
        }

        private void HandleSecuredLink(object _)
        {
            var links = GetSelectedDocumentLinks();
            if (links.Count == 0)
            {
                return;
            }

            // The window's view model is resolved fresh for each use and filled with the links
            // before it is shown.
            var securedLinkWindowViewModel = injectionContainer.Resolve<SecuredLinkWindowViewModel>();
            securedLinkWindowViewModel.Initialize(links);
            // The e-mail is handed to DeferredSecuredLinksEmailCreationAction only when the dialog
            // returns true. With no action set, nothing more happens here.
            if (dialogFactory.ShowDialog<SecuredLinkWindow>(securedLinkWindowViewModel) == true)
            {
                DeferredSecuredLinksEmailCreationAction?.Invoke(securedLinkWindowViewModel);
            }
        }

        private void HandleShowEditProfileDialogDialog(object _)
        {
            ShowEditProfileDialogDialog();
        }

        private IObservable<Tuple<string, ModifyAccessDialogViewModel>> ShowChildDataOwnerCollectAccessDialog()
        {
            // Only SelectedItem is used. Without a document, the sequence ends without a value, so
            // no dialog is shown.
            var document = SelectedItem as FileItemViewModel;
            if (document?.Model == null)
            {
                return Observable.Empty<Tuple<string, ModifyAccessDialogViewModel>>();
            }

            // The location and the document are captured now, so a selection change while the
            // cabinet is being looked up does not change which document the dialog is for.
            var directory = PopulatedDirectory;
            // The cabinet is found off the calling thread, then ObserveOnUI brings the result back
            // before the dialog is shown. Each dialog result is paired with the document's Id for
            // HandleModifyAccessDialogResult.
            return Observable.Start(() => GetSelectedDocumentCabinetId(directory, document))
                .ObserveOnUI()
                .Select(cabinetId => modifyAccessHelper.ShowModifyAccessDialog(cabinetId, document.Model)
                    .Select(dialogViewModel => Tuple.Create(document.Model.Id, dialogViewModel)))
                .Switch();
        }

        private void HandleModifyAccessDialogResult(Tuple<string, ModifyAccessDialogViewModel> result)
        {
            // Permissions are updated only when the dialog produced a view model; a null result or
            // null view model changes nothing.
            if (result?.Item2 != null)
            {
                modifyAccessHelper.UpdatePermissions(result.Item1, result.Item2);
            }
        }

        private void HandleLockDocumentAsync(object _)
        {
            ShowLockDocumentDialog();
        }

        private void HandleUnlockDocumentAsync(object _)
        {
            UnlockDocument();
        }

        private List<DocumentLinkInfo> GetSelectedDocumentLinks()
        {
            // Containers and files without a model are skipped, so the list can be empty, and
            // callers treat an empty list as nothing to do.
            return GetSelection().OfType<FileItemViewModel>()
                .Where(file => file.Model != null)
                .Select(file => new DocumentLinkInfo
                {
                    Id = file.Model.Id,
                    Identifier = file.Model.Identifier,
                    Name = file.Model.Name,
                    Extension = file.Model.Extension
                })
                .ToList();
        }

        /// <summary>Gets the selected documents that the rules let go out by e-mail, after telling the user of the others.</summary>
        private List<EmailDocumentAttachmentInfo> GetSelectedDocumentAttachments()
        {
            // Files without a model are skipped; with no files left, the rule check is not called
            // at all.
            var files = GetSelection().OfType<FileItemViewModel>().Where(file => file.Model != null).ToList();
            if (files.Count == 0)
            {
                return new List<EmailDocumentAttachmentInfo>();
            }

            // Every selected file is checked against the attach rule, with its version and the
            // repository of the shown location. When there is no location or repository, a null
            // repository id is passed.
            var dlpResult = dlpRuleChecker.CheckRule(
                files.Select(file => new EnvelopeIdDescription { StringRepresentation = file.Model.Id, VersionNumber = file.Model.Version }),
                DlpRules.AttachDocument, PopulatedDirectory?.GetParentRepository()?.Id).ToResult();
            // Only the first failed document is reported to the user, even when several fail.
            if (dlpResult.FailedDocuments.Any())
            {
                DlpHelper.ShowViolationMessage(dlpResult.FailedDocuments.First(), dialogFactory);
            }

            // Files are kept only if their Id matches a passed document. Example: three files with
            // one failing give one message and two attachments, each built from a fresh
            // GetDocumentInfo call.
            return files
                .Where(file => dlpResult.PassedDocuments.Any(document => document.DocumentId.Equals(file.Model.Id)))
                .Select(file => new EmailDocumentAttachmentInfo(
                    ndFileExplorerAdapter.GetDocumentInfo(file.Model.Id, file.Model.Version).ToResultOrException(),
                    new EmailNdAttachmentMetaData(file.Model.Id)))
                .ToList();
        }

        #endregion
    }
}
