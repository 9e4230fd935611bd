/*
 * Provides the base for tree nodes backed by a StorageItemInfo. Children holds a placeholder dummy
 * child until GetDirectoryContent loads the real ones through the subclass's GetChildrenModels.
 * Each result is wrapped by ViewModelFactory, and only containers are placed into Children.
 * Concurrent callers share one in-flight load per mode (container-only or all items), guarded by
 * locker. A changed SkipToken forces a new load. After each load, matching recent locations are
 * updated in the background. Parent links support walking up to find a cabinet, a workspace or the
 * full path.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public abstract partial class ItemViewModel : ViewModelReactiveObject
    {
        /// <summary>
        /// This is the placeholder child. Being the only child (HasDummyChild) means the real
        /// children are not loaded yet; Refresh and ResetChildItems put it back.
        /// </summary>
        private readonly WaitItemViewModel dummyChild;
        private readonly MtObservableCollection<ItemViewModel> children;
        private readonly StorageItemInfo model;
        private readonly Lazy<BitmapSource> image;
        private readonly Lazy<BitmapSource> largeImage;
        private readonly Lazy<BitmapSource> checkoutImage;
        private ItemViewModel parent;
        private bool isExpanded;
        private bool isSelected;
        private bool isVisible;
        private bool hasMoreResults;
        /// <summary>
        /// These hold the in-flight loads, one for container-only requests and one for all items.
        /// Each is cleared once awaited, so they only merge concurrent callers.
        /// </summary>
        private Task<List<ItemViewModel>> getContainerChildrenModelsTask;
        private Task<List<ItemViewModel>> getAllChildrenModelsTask;
        private bool wasChildrenListExpanded;
        /// <summary>
        /// This records the SkipToken in use when the cached load started. A mismatch makes
        /// ForceRecreateGetChildrenTask true.
        /// </summary>
        private string getChildrenModelsTaskSkipToken;
        /// <summary>
        /// This is the operation id of the most recently started load. GetDirectoryContent compares
        /// it when deciding whether to retry after a cancellation.
        /// </summary>
        private string lastOperationId;
        private readonly INdFileExplorerAdapter adapter;

        protected abstract Task<List<StorageItemInfo>> GetChildrenModels(bool includeNonContainerItems, string operationId);
        protected abstract BitmapSource CreateImage(bool smallIcon);
        /// <summary>
        /// This lock guards the two task fields, getChildrenModelsTaskSkipToken and
        /// lastOperationId.
        /// </summary>
        private readonly object locker;
        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only added items are passed on to AddViewModelToRelease; removals are not.
            AddViewModelToRelease(e.NewItems?.OfType<ItemViewModel>());
        }

        /// <summary>
        /// Replaces the children under a lock on Children. A null list is ignored. OnChildrenSet
        /// may reorder or replace the list. An existing SearchItemViewModel child survives the
        /// clear and stays first; SingleOrDefault throws if there are two of them.
        /// </summary>
        private void SetChildren(List<ItemViewModel> infos)
        {
            if (infos == null)
            {
                return;
            }
            lock (Children)
            {
                OnChildrenSet(ref infos);
                ItemViewModel search = Children.SingleOrDefault(i => i is SearchItemViewModel);
                Children.Clear();
                if (search != null)
                {
                    Children.Add(search);
                }

                foreach (ItemViewModel info in infos)
                {
                    Children.Add(info);
                }
            }
        }
        /// <summary>
        /// If this node's model has the requested type, the node itself is returned. Otherwise the
        /// question goes to the parent, so the nearest match counting upward from this node is
        /// found.
        /// </summary>
        private ItemViewModel GetParentContainerByType(StorageItemType containerType)
        {
            if (Model != null && Model.ItemType == containerType)
            {
                return this;
            }
            return Parent.NullCheck(viewModel => viewModel.GetParentContainerByType(containerType));
        }

        /// <summary>
        /// This is async void, so every exception must be caught and logged here. After the
        /// container children load, the parent is also expanded and WasChildrenListExpanded is set.
        /// </summary>
        private async void OnExpand(IObservedChange<ItemViewModel, bool> change)
        {
            try
            {
                await GetDirectoryContent(false, false, true);
                change.Sender.Parent.NullCheck(viewModel => viewModel.IsExpanded = true);
                WasChildrenListExpanded = true;
            }
            catch (Exception ex)
            {
                ExceptionLogger.Handle(ex);
            }
        }

        private async Task<List<ItemViewModel>> GetOrWaitChildrenModels(bool includeNonContainerItems, string operationId)
        {
            Task<List<ItemViewModel>> computation;
            lock (locker)
            {
                // A running all-items load also serves container-only requests, because
                // GetDirectoryContent filters containers itself. Otherwise each mode uses its own
                // slot.
                computation = includeNonContainerItems || getAllChildrenModelsTask != null
                                  ? getAllChildrenModelsTask
                                  : getContainerChildrenModelsTask;
                if (computation == null
                    || ForceRecreateGetChildrenTask
                    || computation.IsFaulted
                    || computation.IsCanceled)
                {
                    getChildrenModelsTaskSkipToken = SkipToken;
                    // Reading Result from a faulted or cancelled load raises AggregateException,
                    // which GetDirectoryContent inspects. A null result becomes an empty list.
                    computation = GetChildrenModels(includeNonContainerItems, operationId)
                        .ContinueWith(task => task.Result == null ? new List<ItemViewModel>() : task.Result.ConvertAll(info => ViewModelFactory.Create(info, this)));
                    lastOperationId = operationId;
                }
                if (includeNonContainerItems)
                {
                    getAllChildrenModelsTask = computation;
                }
                else
                {
                    getContainerChildrenModelsTask = computation;
                }
            }
            // The slot is cleared after awaiting, whether or not the load succeeded. A later call
            // therefore starts a fresh load instead of reusing a finished one.
            try
            {
                return await computation;
            }
            finally
            {
                lock (locker)
                {
                    if (includeNonContainerItems)
                    {
                        getAllChildrenModelsTask = null;
                    }
                    else
                    {
                        getContainerChildrenModelsTask = null;
                    }
                }
            }

        }

        private bool OnlyDummyChildOrSearchViewModel()
        {
            // This returns true only when Children is non-empty and holds nothing but search nodes
            // or the dummy, meaning real children were never loaded. An empty Children returns
            // false.
            return Children.Any() && Children.All(i => i is SearchItemViewModel || i == dummyChild);
        }

        /// <summary>
        /// For each recent location whose item id matches one of the given children or the parent,
        /// ShouldUpdateTicks is set to false and the location is passed back to the adapter.
        /// </summary>
        private void UpdateRecentWorkspaces(List<ItemViewModel> children, ItemViewModel parent)
        {
            if (children == null || parent == null)
            {
                return;
            }
            List<ItemViewModel> infos = new List<ItemViewModel>(children);
            infos.Add(parent);
            if (infos.Any())
            {
                var locationsResult = adapter.GetRecentLocations();
                if (locationsResult.HasResult && locationsResult.Result.Any())
                {
                    foreach (var loc in locationsResult.Result)
                    {
                        if (infos.SingleOrDefault(info => info.Id == loc.StorageItemInfo.Id) != null)
                        {
                            loc.ShouldUpdateTicks = false;
                            adapter.UpdateRecentLocation(loc, null);
                        }
                    }
                }
            }
        }

        private bool CheckIfLocationIsRecentLocation()
        {
            return Parent is RecentLocationsItemViewModel || Parent is SuggestiveRecentLocationsViewModel;
        }

        protected virtual BitmapSource CreateCheckoutImage()
        {
            return null;
        }

        /// <summary>
        /// This is true when SkipToken has changed since the cached load started, which forces a
        /// new load.
        /// </summary>
        protected virtual bool ForceRecreateGetChildrenTask => getChildrenModelsTaskSkipToken != SkipToken;

        protected virtual void OnChildrenSet(ref List<ItemViewModel> infos)
        {
            // By default, children are sorted by Name with ordinal case-insensitive comparison.
            // Overrides may replace the list through the ref parameter.
            infos.Sort((p1, p2) => string.Compare(p1.Name, p2.Name, StringComparison.OrdinalIgnoreCase));
        }

        public ItemViewModel GetParentCabinet()
        {
            // A plain cabinet anywhere up the chain wins over a federated cabinet. For example,
            // with a federated cabinet as parent and a cabinet as grandparent, the grandparent is
            // returned.
            return GetParentContainerByType(StorageItemType.Cabinet) ?? GetParentContainerByType(StorageItemType.FederatedCabinet);
        }

        public ItemViewModel GetParentWorkspace()
        {
            return GetParentContainerByType(StorageItemType.Workspace);
        }

        public List<ItemViewModel> GetParentLine()
        {
            // The list starts with this node and ends with the root.
            List<ItemViewModel> line = new List<ItemViewModel>{this};
            ItemViewModel current = this;
            while (current.Parent != null)
            {
                current = current.Parent;
                line.Add(current);
            }
            return line;
        }

        public virtual async Task<List<ItemViewModel>> GetDirectoryContent(bool includeNonContainerItems,
                                                                           bool skipChildren = false,
                                                                           bool order = true, 
                                                                           string operationId = null)
        {
            List<ItemViewModel> infos=null;
            // Children are fetched when they were never loaded or when all items are requested.
            // Otherwise the current Children are returned without a server call.
            if (HasDummyChild || includeNonContainerItems || OnlyDummyChildOrSearchViewModel())
            {
                try
                {
                    bool operationAborted = false;
                    do
                    {
                        try
                        {
                            infos = await GetOrWaitChildrenModels(includeNonContainerItems, operationId);
                            operationAborted = false;
                        }
                        catch (AggregateException e)
                        {
                            // An AggregateException is swallowed only when its inner exception is
                            // exactly OperationCanceledException; anything else is rethrown.
                            if (e.InnerException.GetType()!=typeof(OperationCanceledException))
                            {
                                throw;
                            }
                            operationAborted = true;
                        }
                        catch (OperationCanceledException)
                        {
                            operationAborted = true;
                        }
                    } while (operationAborted && operationId != lastOperationId && operationId!=null);
                    // When there is no operation id, a cancellation simply yields null.
                    if (operationAborted && operationId == null)
                    {
                        return null;
                    }
                    if (infos == null)
                    {
                        infos = new List<ItemViewModel>();
                    }
                    if (!skipChildren)
                    {
                        // Only containers are placed in the tree, but the full list, including
                        // files, is returned to the caller.
                        SetChildren(infos.Where(vm => vm.IsContainer).ToList());
                    }
                }
                catch (Exception e)
                {
                    // With an operation id the error goes to the caller; without one it is logged
                    // and null is returned.
                    if (operationId != null)
                    {
                        throw;
                    }
                    ExceptionLogger.Handle(e);
                    return null;
                }
            }
            else
            {
                infos = Children.ToList();
            }
            // This sort uses OrderBy's default comparer, which differs from the ordinal
            // case-insensitive sort in OnChildrenSet.
            List<ItemViewModel> sortedInfos = order ? infos.OrderBy(t => t.Name).ToList() : infos;
            // The loop walks from the end and moves each federated-cabinet entry it meets to the
            // front.
            for (int index = sortedInfos.Count - 1; index >= 0; index--)
            {
                if (sortedInfos[index].Model.NullCheck(m=>m.ItemType==StorageItemType.FederatedCabinet))
                {
                    ItemViewModel vm = sortedInfos[index];
                    sortedInfos.Remove(sortedInfos[index]);
                    sortedInfos.Insert(0, vm);
                }
            }
            // This is not awaited, so the result is returned without waiting for the
            // recent-location updates.
            Task.Run(() => UpdateRecentWorkspaces(sortedInfos, this));
            return sortedInfos;
        }

        public async Task Refresh()
        {
            Children.Clear();
            // Restoring the dummy makes HasDummyChild true, so the following GetDirectoryContent
            // fetches again.
            Children.Add(dummyChild);
            await GetDirectoryContent(false);
        }

        /// <summary>
        /// This does the same as Refresh without reloading, and collapses the node.
        /// </summary>
        public void ResetChildItems()
        {
            Children.Clear();
            Children.Add(dummyChild);
            IsExpanded = false;
        }

        public bool IsSearchResultSubItem()
        {
            // This returns true when any ancestor is a SearchItemViewModel.
            return Parent != null && (Parent is SearchItemViewModel  || Parent.IsSearchResultSubItem());
        }
        public string SkipToken { get; set; }
        public string DocumentTypeFilter { get; set; }
        public StorageItemInfo Model => model;
        public virtual string Id => Model.NullCheck(m => m.Id);
        public virtual string Identifier => Model.NullCheck(m => m.Identifier);
        /// <summary>
        /// Name reads model directly, so nodes without a model must override it, as
        /// HomeItemViewModel does.
        /// </summary>
        public virtual string Name => model.Name;
        public virtual bool ShowVersions => false;
        public virtual bool IsContainer => true;
        public MtObservableCollection<ItemViewModel> Children => children;
        public bool HasDummyChild => Children.Count == 1 && Children[0] == dummyChild;

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                // Expansion changes are ignored while the node is not visible.
                if (IsVisible)
                {
                    this.RaiseAndSetIfChanged(ref isExpanded, value);
                }
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { this.RaiseAndSetIfChanged(ref isSelected, value); }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set { this.RaiseAndSetIfChanged(ref isVisible, value); }
        }

        public ItemViewModel Parent
        {
            get { return parent; }
            set { this.RaiseAndSetIfChanged(ref parent, value); }
        }

        public BitmapSource Image => image.Value;

        public BitmapSource LargeImage => largeImage.Value;

        public BitmapSource CheckoutImage => checkoutImage.Value;

        public virtual bool IsEnabled => true;
        public virtual int Version => model.Version;
        public virtual int VersionsCount => model.VersionsCount;
        public bool HasMoreResults
        {
            get { return hasMoreResults; }
            set { this.RaiseAndSetIfChanged(ref hasMoreResults, value); }
        }

        public bool WasChildrenListExpanded
        {
            get { return wasChildrenListExpanded; }
            set { this.RaiseAndSetIfChanged(ref wasChildrenListExpanded, value); }
        }

        public virtual FontStyle ItemFontStyle => FontStyles.Normal;
        public string ServerPath { get; set; }
        /// <summary>
        /// For items listed under recent locations, the tooltip shows the name plus the server path
        /// without its last element. An empty path shows the "unavailable" caption. Other items
        /// show just the name.
        /// </summary>
        public string ToolTipText => CheckIfLocationIsRecentLocation() 
                                         ? !string.IsNullOrEmpty(ServerPath) 
                                                 ? string.Format(Resources.RecentLocationToolTipFormatter, Name, PathGeneratorHelper.RemoveLastPathElement(ServerPath)) 
                                                 : Resources.PathUnavailableCaption
                                         : Name;
        public virtual bool IsRenameAllowed => false;
        public ViewModelFactory ViewModelFactory { get; private set; }
        public IExceptionLogger ExceptionLogger { get; private set; }
        public override string ToString()
        {
            // Without a model this returns an empty string.
            return model.NullCheck(m => m.Name) ?? string.Empty;
        }

    }
}
