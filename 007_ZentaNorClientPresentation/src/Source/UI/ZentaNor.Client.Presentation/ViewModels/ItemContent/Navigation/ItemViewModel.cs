/*
 * Base view model for nodes in the navigation tree, with each node linked to its parent and
 * holding a synchronized children collection. Initialize sets the storage model and parent, and
 * InitializeSubscriptions forwards the expand state of cabinet nodes to a state adapter. Children
 * start as, or are reset to, one shared wait placeholder. SetChildren later swaps them for sorted
 * real items in one notification batch and passes the forbidden container types down to them.
 * Parent links are walked upward to find enclosing containers, build id paths, compute indentation
 * level and decide tooltips and automation ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using ZentaNor.Client.Common;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.FlatTree;
using ReactiveUI;
using Properties = ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation
{
    public abstract partial class ItemViewModel : FlatTreeItemViewModel<ItemViewModel>
    {
        /// <summary>
        /// One static placeholder instance is shared by every node, so placeholder checks compare
        /// by reference.
        /// </summary>
        private static readonly WaitItemViewModel dummyChild = new WaitItemViewModel();
        private readonly SynchronizedObservableCollection<ItemViewModel> children;
        /// <summary>
        /// Lazy, so the image is created by CreateImage only on first access to Image or
        /// LargeImage.
        /// </summary>
        private readonly Lazy<BitmapSource> image;
        private readonly Lazy<BitmapSource> largeImage;

        protected abstract BitmapSource CreateImage(Boolean smallIcon);

        private StorageItemInfo model;
        private ItemViewModel parent;

        public virtual void Initialize(StorageItemInfo model, ItemViewModel parent)
        {
            this.model = model;
            this.parent = parent;
        }

        public virtual void InitializeSubscriptions(ICabinetTreeStateAdapter cabinetTreeStateAdapter)
        {
            // Only nodes whose model is a cabinet report changes, keyed by this node's Id, with
            // the new expanded value.
            this.ObservableForProperty(viewModel => viewModel.IsExpanded)
                .Where(x => x.Sender.Model.ItemType.IsCabinet())
                .Subscribe(item => cabinetTreeStateAdapter.UpdateCabinetState(Id, item.Value));
        }

        /// <summary>
        /// A root has level 0, and each ancestor adds 1 only when its parent is visible or missing.
        /// For example, a child of a visible root is level 1, while a child of a hidden root stays
        /// at 0.
        /// </summary>
        public override Int32 Level => Parent?.Level + ((Parent?.IsVisible ?? true) ? 1 : 0) ?? 0;

        public override String AutomationId
        {
            get
            {
                // Items listed under recent, suggested, home or workspace lists are prefixed with
                // the parent's id, as in "ParentId>ItemId", so the same item appearing in several
                // lists gets distinct ids.
                if (Parent is RecentLocationsItemViewModel ||
                    Parent is SuggestedRecentLocationsViewModel ||
                    Parent is HomeItemViewModel ||
                    Parent is RecentWorkspacesItemViewModel ||
                    Parent is FavoriteWorkspacesItemViewModel)
                    return $"{Parent?.AutomationId}>{Model?.Id.TrimEnvelopeId()}";
                // Search results get a fixed "Search>" prefix instead of the parent's id.
                if (Parent is SearchItemViewModel)
                    return $"Search>{Id.TrimEnvelopeId()}";
                return Id;
            }
        }

        public String SkipToken { get; set; }
        
        public String DocumentTypeFilter { get; set; }

        public List<StorageItemType> ForbiddenContainerTypes { get; private set; }

        public StorageItemInfo Model
        {
            get => model;
            set => model = value;
        }

        public virtual String Id => Model.NullCheck(m => m.Id);

        public virtual String Identifier => Model.NullCheck(m => m.Identifier);

        public virtual Boolean AllowSearchWithinContainer => false;

        public virtual String Name => model?.Name;

        public virtual Boolean IsContainer => true;

        public override SynchronizedObservableCollection<ItemViewModel> Children => children;

        /// <summary>
        ///     Is children collection has only one child and the child is a <see cref="WaitItemViewModel" />
        /// </summary>
        public Boolean HasDummyChild => Children.Count == 1 && Children[0] == dummyChild;

        public override ItemViewModel Parent
        {
            get => parent;
            set => this.RaiseAndSetIfChanged(ref parent, value);
        }

        public BitmapSource Image => image.Value;

        public BitmapSource LargeImage => largeImage.Value;

        public virtual Boolean IsEnabled => true;

        public virtual Boolean HasOnlyStaticChildren => false;

        /// <summary>
        /// Newly added child view models are tied to this node's disposal. HasItems is recomputed
        /// from the live collection after every change.
        /// </summary>
        private void Children_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            var newItems = e.NewItems;
            if (newItems != null)
                newItems.OfType<ItemViewModel>().DisposeWith(this);
            this.RaisePropertyChanged(nameof(Children));
            HasItems = children.Any();
        }

        /// <summary>
        /// Recurses up the parent chain and returns the nearest node, counting itself, whose model
        /// has the given type. It returns null when the chain ends without a match.
        /// </summary>
        private ItemViewModel GetParentContainerByType(StorageItemType containerType)
        {
            if (Model != null && Model.ItemType == containerType)
                return this;

            return Parent.NullCheck(viewModel => viewModel.GetParentContainerByType(containerType));
        }

        public Boolean OnlyDummyChildOrSearchViewModel()
        {
            // Works on a snapshot of the children so the check is not affected by concurrent
            // changes. An empty list returns false.
            var items = children.ToListSafe();
            return items.Any() && items.All(i => i is SearchItemViewModel || ReferenceEquals(i, dummyChild));
        }

        public Boolean HasMoreResults
        {
            get => hasMoreResults;
            set
            {
                this.RaiseAndSetIfChanged(ref hasMoreResults, value);
            }
        }

        public virtual FontStyle ItemFontStyle => FontStyles.Normal;

        public String ServerPath { get; set; }
        public List<NdPathItem> ServerPathCollection { get; set; }

        public Boolean ShowRepositoryInPath { get; set; }

        public String ToolTipText
        {
            get 
            {
                // Items under recent or suggested locations show their server path, or a "path
                // unavailable" caption when no path is stored. All other items show just their
                // name.
                if (CheckIfLocationIsRecentLocation())
                {
                    if (!string.IsNullOrEmpty(ServerPath))
                    {
                        return PathGeneratorHelper.GetRecentLocationPath(ServerPath, ShowRepositoryInPath, Name, true);
                    }
                    return Properties.Resources.PathUnavailableCaption;
                }
                return Name;
            }
        }

        private Boolean CheckIfLocationIsRecentLocation()
        {
            return Parent is RecentLocationsItemViewModel || Parent is SuggestedRecentLocationsViewModel;
        }

        public String ForbiddenContainerToolTipText => Properties.Resources.ForbiddenContainerToolTipText;

        public String LocationPath
        {
            get
            {
                // Only recent-location items have a location path. All others return an empty
                // string rather than null.
                if (CheckIfLocationIsRecentLocation())
                {
                    return PathGeneratorHelper.GetRecentLocationPath(ServerPath, ShowRepositoryInPath, Name, false);
                }
                return String.Empty;
            }
        }

        public virtual Boolean IsRenameAllowed => false;

        public override String ToString()
        {
            return this.Name ?? string.Empty;
        }

        private bool hasMoreResults;

        /// <summary>
        /// False for a null or empty list, or when there is no model; otherwise true if the model's
        /// type is in the list.
        /// </summary>
        protected bool IsForbidden(List<StorageItemType> forbiddenContainerTypes)
        {
            return forbiddenContainerTypes != null && forbiddenContainerTypes.Any() &&
                (Model != null) && forbiddenContainerTypes.Contains(Model.ItemType);
        }

        public void HandleForbiddenness(List<StorageItemType> forbiddenContainerTypes)
        {
            // Stores the list so SetChildren can pass it down to children added later.
            ForbiddenContainerTypes = forbiddenContainerTypes;
            IsSelectable = !IsForbidden(forbiddenContainerTypes);
        }

        public virtual Boolean IsChildItemsSortable => true;

        public virtual Boolean ReloadOnExpand => false;

        public virtual Boolean AllowDrop => false;

        public virtual Boolean IsRenviDexVirtualContainer => false;

        public virtual Boolean IsVirtualContainerForDocuments => false;

        public virtual Boolean IsContextMenuAvailable => false;

        #region Delegates

        private BitmapSource CreateImageSmall() => CreateImage(true);
        private BitmapSource CreateImageLarge() => CreateImage(false);

        private void OnlyReloadIfChanged(IObservedChange<ItemViewModel, Boolean> change)
        {
            SkipToken = null;
        }

        #endregion Delegates

        public ItemViewModel GetParentCabinet()
        {
            // Each call walks the whole chain, so a Cabinet found anywhere above wins over a
            // nearer TimeBasedCabinet.
            return GetParentContainerByType(StorageItemType.Cabinet) ?? GetParentContainerByType(StorageItemType.TimeBasedCabinet);
        }

        public ItemViewModel GetParentWorkspace()
        {
            return GetParentContainerByType(StorageItemType.Workspace);
        }

        public ItemViewModel GetParentCollaborationSpace()
        {
            return GetParentContainerByType(StorageItemType.CollaborationSpace);
        }

        /// <summary>
        /// Returns this node first, followed by each ancestor up to the root.
        /// </summary>
        public List<ItemViewModel> GetParentLine()
        {
            var itemViewModels = new List<ItemViewModel> { this };
            var p = this;
            while (p.Parent != null)
            {
                p = p.Parent;
                itemViewModels.Add(p);
            }

            return itemViewModels;
        }

        public ItemViewModel GetParentRepository()
        {
            return GetParentContainerByType(StorageItemType.Repository);
        }

        public List<String> GetTreeNavigationPath()
        {
            // Nodes under a search result are not placed at their real tree location, so they have
            // no navigation path.
            if (IsSearchResultSubItem())
            {
                return null;
            }

            var path = GetParentLine();
            // Reversed so the ids run from the root down to this node, for example [rootId,
            // cabinetId, thisId].
            path.Reverse();
            var result = path.Select(i => i.Id).ToList();

            return result;
        }

        private Boolean IsError(IEnumerable<ItemViewModel> items)
        {
            // True only when the sequence holds exactly one item and that item is an inline error
            // entry.
            return items != null && items.Count() == 1 &&
                items.Any(item => item is IInlineErrorItem);
        }

        public void ResetChildItems(Boolean expandState = false)
        {
            // Leaves only the placeholder, so the node still appears expandable and will load its
            // children again.
            Children.Clear();
            Children.Add(dummyChild);
            IsExpanded = expandState;
            WasChildrenListExpanded = false;
        }

        public void AddWaitItem()
        {
            // The placeholder is added only to an empty list, never next to existing children.
            if (Children.Count == 0)
            {
                Children.Add(dummyChild);
            }
        }

        public Boolean IsSearchResultSubItem()
        {
            return Parent != null && (Parent is SearchItemViewModel || Parent.IsSearchResultSubItem());
        }
        
        public virtual void SetChildren(List<ItemViewModel> viewModels, Boolean inheritForbiddenContainerTypes = true)
        {
            if (viewModels == null)
                return;
            // Notifications are held back so the adds and removes below reach the UI as one
            // update. The finally block resumes them even if sorting or adding throws.
            Children.PostponeNotifications();
            try
            {
                OnChildrenSet(ref viewModels);
                // Children are replaced unless both the current and the new lists consist of a
                // single inline error item, so one error is not swapped for another.
                if (!IsError(Children) || !IsError(viewModels))
                {
                    // Search entries are kept and every other current child is removed after the
                    // new ones are added, so the placeholder also disappears here.
                    var oldItems = Children.Where(i => !(i is SearchItemViewModel)).ToList();
                    foreach (var viewModel in viewModels)
                    {
                        if (inheritForbiddenContainerTypes)
                            viewModel.HandleForbiddenness(ForbiddenContainerTypes);
                        Children.Add(viewModel);
                    }

                    foreach (var oldItem in oldItems)
                    {
                        Children.Remove(oldItem);
                    }
                }
            }
            finally
            {
                Children.ResumeNotifications();
            }
        }

        protected virtual void OnChildrenSet(ref List<ItemViewModel> infos)
        {
            // Sorts by name, ignoring case, which changes the caller's list in place. Subclasses
            // can turn this off through IsChildItemsSortable.
            if (IsChildItemsSortable)
                infos.Sort((p1, p2) => String.Compare(p1.Name, p2.Name, StringComparison.OrdinalIgnoreCase));
        }

        public bool IsTreeParentsLineRepresentsRealContainerPath()
        {
            if (Parent == null)
            {
                return true;
            }

            // Children of these list-type nodes are shortcuts, so their parent line does not
            // mirror the real storage hierarchy. The check then recurses up the ancestors; a root
            // counts as a real path.
            if (Parent is RecentLocationsItemViewModel || Parent is SearchItemViewModel ||
                Parent is SuggestedRecentLocationsViewModel || Parent is HomeItemViewModel)
            {
                return false;
            }

            return Parent.IsTreeParentsLineRepresentsRealContainerPath();
        }
    }
}
