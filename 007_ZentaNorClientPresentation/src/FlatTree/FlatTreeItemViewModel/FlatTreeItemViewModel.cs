/*
 * Base view model for one row of a flattened tree. Each item reports its depth, its parent and its
 * children, plus change-notifying flags (expanded, selected, visible, focused, selectable,
 * has-items) that a list view can bind to. The self-referencing constraint lets Parent and
 * Children be typed as the concrete subclass. ParentItem and ChildItems return the same objects
 * through the non-generic interface, so tree walks need not know TItem.
 */
using System.Collections.Generic;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.FlatTree
{
    public abstract class FlatTreeItemViewModel<TItem> : ViewModelReactiveObject, IFlatTreeItemViewModel
    where TItem : FlatTreeItemViewModel<TItem>, IFlatTreeItemViewModel
    {


        public abstract int Level { get; }
        


        /// <summary>
        /// Horizontal offset per tree level, 19 by default; subclasses may override it.
        /// </summary>
        public virtual int Indent => 19;


        public abstract TItem Parent
        {
            get;
            set;
        }

        public bool SelectParentOnRemove { get; set; } = true;

        public IFlatTreeItemViewModel ParentItem => Parent;
        public IEnumerable<IFlatTreeItemViewModel> ChildItems => Children;


        public abstract SynchronizedObservableCollection<TItem> Children
        {
            get;
        }

        private bool isExpanded;
        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                // Expansion changes are dropped while the item is hidden: setting IsExpanded on an
                // invisible item leaves the value unchanged and raises nothing, so IsVisible must
                // be set first.
                if (IsVisible)
                    this.RaiseAndSetIfChanged ( ref isExpanded, value );

            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                this.RaiseAndSetIfChanged(ref isSelected, value);
            }
        }

        private bool isVisible;
        public bool IsVisible
        {
            get => isVisible;
            set
            {
                this.RaiseAndSetIfChanged(ref isVisible, value);
            }
        }

        private bool isFocused;
        public bool IsFocused
        {
            get => isFocused;
            set
            {
                this.RaiseAndSetIfChanged(ref isFocused, value);
            }
        }

        /// <summary>
        /// Plain auto-property, so unlike the flags around it a change raises no property
        /// notification.
        /// </summary>
        public bool IsExpanderVisible { get; set; }
        public bool IsSelectable
        {
            get => isSelectable;
            set
            {
                this.RaiseAndSetIfChanged(ref isSelectable, value);
            }
        }
        public virtual bool HideExpanderIfEmpty => true;


        private bool hasItems;
        public bool HasItems {
            get { return hasItems; }
            set { this.RaiseAndSetIfChanged(ref hasItems, value); }
        }

        /// <summary>
        /// Starts true, so an item is selectable until a caller clears the flag.
        /// </summary>
        private bool isSelectable = true;

        /// <summary>
        /// Public so a caller can hold it around a read-then-write of WasChildrenListExpanded; the
        /// getter and setter take the same lock, and Monitor locks are reentrant, so using the
        /// property while holding it does not deadlock.
        /// </summary>
        public object WasChildrenListExpandedLock { get; } = new object();

        private bool wasChildrenListExpanded;
        public bool WasChildrenListExpanded {
            get
            {
                lock (WasChildrenListExpandedLock)
                {
                    return wasChildrenListExpanded;
                }
            }
            set {
                lock (WasChildrenListExpandedLock)
                {
                    // The change notification is raised inside the lock, so its handlers run while
                    // the lock is held.
                    this.RaiseAndSetIfChanged ( ref wasChildrenListExpanded, value );
                }
            }
        }

        public abstract string AutomationId { get; }
    }
}
