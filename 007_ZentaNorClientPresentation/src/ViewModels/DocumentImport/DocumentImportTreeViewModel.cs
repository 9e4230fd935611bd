/*
 * Builds the flat tree of import items from session models. Every tree change goes through Load,
 * which toggles IsLoading and the treeLoaded event, so WaitForTreeToLoad blocks until the running
 * load ends. Root items enter through AddRootItems. Children are created only when their parent is
 * expanded. CreateItem picks the view model type from the import mode and the model's kind, so
 * SetDocumentImportMode must be called before items are created for the mode to apply to them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.ViewModels.FlatTree;
using ZentaNor.Client.Presentation.Views.DocumentImport;
using ZentaNor.DocumentImport.Contracts.Interfaces;
using ZentaNor.DocumentImport.Contracts.Models;
using ZentaNor.IoC.Interfaces;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.DocumentImport
{
    /// <summary>
    /// The import tab's tree of the files and folders of the current import session: the items the user picked or dropped,
    /// or those of the session restored, shown folder by folder as the user expands them.
    /// </summary>
    public class DocumentImportTreeViewModel : FlatTreeViewModel<DocumentImportItemViewModel>
    {
        private readonly IImportSessionManager importSessionManager;
        private readonly IInjectionContainer container;
        private readonly ViewModelFactory viewModelFactory;
        private readonly IDialogFactory dialogFactory;
        /// <summary>
        /// Starts signalled, so a wait before any load returns at once. Load resets it while
        /// running and sets it at the end.
        /// </summary>
        private readonly ManualResetEventSlim treeLoaded = new ManualResetEventSlim(true);
        /// <summary>
        /// Holds the enum's default until SetDocumentImportMode is called.
        /// </summary>
        private DocumentImportMode documentImportMode;
        private bool isLoading;

        public DocumentImportTreeViewModel(IExceptionLogger exceptionLogger, IImportSessionManager importSessionManager, IInjectionContainer container,
            ViewModelFactory viewModelFactory, IDialogFactory dialogFactory)
            : base(exceptionLogger)
        {
            this.importSessionManager = importSessionManager;
            this.container = container;
            this.viewModelFactory = viewModelFactory;
            this.dialogFactory = dialogFactory;
        }

        public bool IsLoading
        {
            get => isLoading;
            set => this.RaiseAndSetIfChanged(ref isLoading, value);
        }

        /// <summary>
        /// Recomputed on each read, giving a new list of the items without a parent.
        /// </summary>
        public IList<DocumentImportItemViewModel> RootItems => Items.OfType<DocumentImportItemViewModel>().Where(item => item.Parent == null).ToList();

        /// <summary>
        /// Adds the files and folders at the paths given (a folder with all it holds) to the session's items; the paths that
        /// cannot be read (gone, access denied) are left out and listed in the Failed to Add dialog.
        /// </summary>
        public void AddItemsFromFileSystem(IEnumerable<string> paths, CancellationToken cancellationToken)
        {
            // The dialog view model lives until the method ends, which is after the dialog is
            // shown.
            using (var failedToAddDialogViewModel = viewModelFactory.CreateFailedToAddDialogViewModel())
            {
                Load(() =>
                {
                    // Paths that are already roots are skipped. The set uses the default ordinal,
                    // case-sensitive comparer, so "C:\a" and "c:\a" both count as new.
                    var known = new HashSet<string>(RootItems.Select(item => item.FullPath));
                    var rootItems = new List<ImportSessionItem>();
                    foreach (var path in paths.Where(path => !known.Contains(path)))
                    {
                        try
                        {
                            // Each path is handled separately, so a failure affects only that
                            // path. CreateTreeItem reads the whole folder tree first, so an
                            // unreadable subfolder marks its top-level path as failed.
                            rootItems.AddRange(importSessionManager.CreateNewItems(new List<TreeItem> { CreateTreeItem(path) }, cancellationToken));
                        }
                        catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
                        {
                            // Only IO and access errors are caught; any other exception leaves
                            // Load, whose finally still clears the flags.
                            failedToAddDialogViewModel.FailedPaths.Add(path);
                        }
                    }

                    // All new roots are added in one collection change after every path has been
                    // tried.
                    AddRootItems(rootItems, cancellationToken);
                });

                // Shown after Load returns, so IsLoading is already false.
                if (failedToAddDialogViewModel.FailedPaths.Any())
                {
                    dialogFactory.ShowDialog<FailedToAddDialog>(failedToAddDialogViewModel);
                }
            }
        }

        /// <summary>Shows the root items of a session restored; while it uploads, its folders' items are there for the upload's progress.</summary>
        public Task LoadCurrentSession(IEnumerable<ImportSessionItem> rootItems, bool isUploading, CancellationToken cancellationToken)
        {
            // Reset before Task.Run so that a WaitForTreeToLoad call made right after this returns
            // blocks even if the task has not started yet.
            treeLoaded.Reset();
            return Task.Run(() => Load(() =>
            {
                // The restored session replaces the whole tree.
                Clear();
                // A null list is treated as empty.
                AddRootItems(rootItems ?? Enumerable.Empty<ImportSessionItem>(), cancellationToken);
                if (isUploading)
                {
                    // Only when uploading; its return value is not used here.
                    PrepareForUploadingEvents();
                }
            }), cancellationToken);
        }

        public void WaitForTreeToLoad(CancellationToken cancellationToken)
        {
            // Throws OperationCanceledException if the token is cancelled while waiting.
            treeLoaded.Wait(cancellationToken);
        }

        /// <summary>Puts every item in the pending-upload state; false when there is no item to show the upload on.</summary>
        public bool PrepareForUploadingEvents()
        {
            // RootItems is read once, so the loop and the return value see the same list; only
            // items with no parent are set.
            var rootItems = RootItems;
            foreach (var item in rootItems)
            {
                item.SetState(DocumentImportItemState.PendingUpload);
            }

            // Returns false when there are no root items.
            return rootItems.Any();
        }

        public void SetDocumentImportMode(DocumentImportMode mode)
        {
            documentImportMode = mode;
        }

        public void Clear()
        {
            // Goes through ModifyItemsCollection, like the additions in AddRootItems.
            ModifyItemsCollection(() => Items.Clear());
        }

        public override void Dispose()
        {
            base.Dispose();
            // The base is disposed before the event it might still wait on.
            treeLoaded.Dispose();
        }

        protected override void OnItemExpandedInternal(object obj, CancellationToken cancellationToken)
        {
            // Children are created only on the first expansion: an item that already has children,
            // or whose model has no child list, is skipped. A folder with 3 child models gets 3
            // children the first time and none on later expansions.
            if (obj is DocumentImportItemViewModel item && item.Children.Count == 0 && item.Model?.ChildItems != null)
            {
                foreach (var child in item.Model.ChildItems)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    // Each child is created with this item as its parent.
                    item.Children.Add(CreateItem(child, item));
                }
            }
        }

        /// <summary>
        /// Does nothing, so children stay after a collapse and are reused when the item is
        /// reopened.
        /// </summary>
        protected override void OnItemCollapsedInternal(object obj)
        {
        }

        protected override void OnExpandSubfoldersInternal(object item, CancellationToken cancellationToken)
        {
            // Adds only the item's direct children; deeper levels wait for their own expansion.
            OnItemExpandedInternal(item, cancellationToken);
        }

        /// <summary>
        /// Every load path goes through here, so IsLoading and treeLoaded always end cleared and
        /// set, even on exceptions.
        /// </summary>
        private void Load(System.Action load)
        {
            IsLoading = true;
            treeLoaded.Reset();
            try
            {
                load();
            }
            finally
            {
                IsLoading = false;
                treeLoaded.Set();
            }
        }

        private void AddRootItems(IEnumerable<ImportSessionItem> rootItems, CancellationToken cancellationToken)
        {
            // All view models are built before the check and before Items is touched, so a
            // cancellation here leaves the tree unchanged.
            var viewModels = rootItems.Select(rootItem => CreateItem(rootItem, null)).ToList();
            cancellationToken.ThrowIfCancellationRequested();
            ModifyItemsCollection(() =>
            {
                foreach (var viewModel in viewModels)
                {
                    Items.Add(viewModel);
                }
            });
        }

        private DocumentImportItemViewModel CreateItem(ImportSessionItem model, DocumentImportItemViewModel parent)
        {
            DocumentImportItemViewModel viewModel;
            // In multiple-sessions mode every root uses the simplified view model, folder or not.
            // For example, a root folder gets SimplifiedRootItemViewModel, while its child folder
            // gets FolderItemViewModel.
            if (documentImportMode == DocumentImportMode.MultipleSessions && parent == null)
            {
                viewModel = container.Resolve<SimplifiedRootItemViewModel>();
            }
            else if (model.IsFolder)
            {
                viewModel = container.Resolve<FolderItemViewModel>();
            }
            else
            {
                viewModel = container.Resolve<FileItemViewModel>();
            }

            // The parent passed here is null for roots and the expanded item for children.
            viewModel.Initialize(model, parent);
            return viewModel;
        }

        private static TreeItem CreateTreeItem(string path)
        {
            // Recurses through the folder's files and subfolders, while files get an empty child
            // list. A path that is not an existing folder is treated as a file. Enumeration errors
            // surface to AddItemsFromFileSystem, which catches IO and access exceptions.
            return Directory.Exists(path)
                ? new TreeItem { Path = path, IsFolder = true, ChildItems = Directory.EnumerateFileSystemEntries(path).Select(CreateTreeItem).ToList() }
                : new TreeItem { Path = path, ChildItems = new List<TreeItem>() };
        }
    }
}
