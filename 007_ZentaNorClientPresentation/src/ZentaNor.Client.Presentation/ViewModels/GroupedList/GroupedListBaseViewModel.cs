/*
 * Flattens a set of groups into one ItemsCollection in which each non-empty group's header is
 * followed, while the group is expanded, by that group's items. Initialize copies the items into
 * ItemSource, lets the subclass build its groups over it, and then watches each group's IsEmpty to
 * add or remove the group's header. Add, move, remove and reset changes in each group's derived
 * list are copied into the flat list at an offset from that group's header position. Every change
 * to the flat list goes through ModifyItemsCollection, which runs it on ItemsDispatcher when one
 * is set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Threading;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.Client.Presentation.ViewModels.FlatTree;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.GroupedList
{
    public abstract class GroupedListBaseViewModel<TGroup, TItem>: ViewModelReactiveObject, IItemsDispatcher
        where TGroup: GroupViewModel<TItem>
        where TItem: ReactiveObject
    {
        /// <summary>
        /// Holds one IsExpanded subscription per displayed group so that RemoveGroup can dispose it
        /// when the group's header leaves the list.
        /// </summary>
        private readonly ConcurrentDictionary<TGroup, IDisposable> groupIsExpandedSubscriptions;

        private readonly object itemSourceModifyLocker;
        
        /// <summary>
        /// Called by Initialize after ItemSource has been set, so the groups can be derived from
        /// it.
        /// </summary>
        protected abstract IReactiveList<TGroup> CreateGroups();

        protected GroupedListBaseViewModel(IExceptionLogger exceptionLogger)
        {
            ExceptionLogger = exceptionLogger;

            ItemsCollection = new SynchronizedObservableCollection<ReactiveObject>(RxApp.MainThreadScheduler);
            groupIsExpandedSubscriptions = new ConcurrentDictionary<TGroup, IDisposable>();
            itemSourceModifyLocker = new object();
        }

        public IReactiveList<TGroup> Groups { get; private set; }

        public SynchronizedObservableCollection<ReactiveObject> ItemsCollection { get; private set; }
        public Dispatcher ItemsDispatcher { get; set; }

        protected IReactiveList<TItem> ItemSource { get; private set; }
        protected IExceptionLogger ExceptionLogger { get; private set; }
        
        /// <summary>
        /// WhenAnyValue emits each group's current IsEmpty right away, so every non-empty group is
        /// placed in ItemsCollection during this loop and every empty group goes through
        /// RemoveGroup.
        /// </summary>
        public virtual void Initialize(IEnumerable<TItem> itemSource)
        {
            ItemSource = new ReactiveList<TItem>(itemSource);
            Groups = CreateGroups();

            foreach (var group in Groups)
            {
                group.WhenAnyValue(vm => vm.IsEmpty)
                    .SubscribeSafe(isEmpty => OnGroupIsEmptyChanged(group), ExceptionLogger)
                    .DisposeWith(this);
            }
        }

        /// <summary>
        /// The header is placed first, so GetGroupIndex points just past it when the group's items
        /// are inserted. A null index appends the header at the end.
        /// </summary>
        private void InsertGroup(TGroup group, int? index = null)
        {
            if (index.HasValue)
            {
                ItemsCollection.Insert(index.Value, group);
            }
            else
            {
                ItemsCollection.Add(group);
            }

            if (group.IsExpanded)
            {
                InsertItems(group, group.Items.ToList(), GetGroupIndex(group));
            }
            
            group.Items.CollectionChanged += ItemsCollectionChanged;

            // With skipInitial set, only later changes to IsExpanded arrive here, because the
            // current state was already handled just above.
            var isExpandedSubscription = group.ObservableForProperty(i => i.IsExpanded, false, true)
                .SubscribeUISafe(value => OnIsExpandedChanged(group, value.Value), ExceptionLogger)
                .DisposeWith(group);

            groupIsExpandedSubscriptions.TryAdd(group, isExpandedSubscription);
        }

        private void RemoveGroup(TGroup group)
        {
            group.Items.CollectionChanged -= ItemsCollectionChanged;

            if (groupIsExpandedSubscriptions.TryRemove(group, out var sub))
            {
                sub.Dispose();
            }

            ItemsCollection.Remove(group);
        }

        /// <summary>
        /// A group that becomes empty loses its header. A group that becomes non-empty is inserted
        /// only if its header is not already in the list, which avoids duplicates when IsEmpty
        /// reports the same state again.
        /// </summary>
        private void OnGroupIsEmptyChanged(TGroup group)
        {
            ModifyItemsCollection(() =>
            {
                if (group.IsEmpty)
                {
                    RemoveGroup(group);
                    return;
                }

                if (ItemsCollection.IndexOf(group) < 0)
                {
                    var index = GetIndexToInsertGroup(group);
                    InsertGroup(group, index);
                }
            });
        }

        /// <summary>
        /// Places the group before the next group in Groups order that is currently displayed. For
        /// example, with Groups A, B, C and ItemsCollection [A, a1, C, c1], inserting B finds C at
        /// index 2, so B goes to index 2 and its items start at 3. A null result, when no later
        /// group is shown, appends the group.
        /// </summary>
        private int? GetIndexToInsertGroup(TGroup group)
        {
            var groupIndex = Groups.IndexOf(group);
            for (var i = groupIndex + 1; i < Groups.Count; i++)
            {
                var groupTo = Groups[i];
                var groupToIndex = ItemsCollection.IndexOf(groupTo);
                if (groupToIndex >= 0)
                {
                    return groupToIndex;
                }
            }

            return null;
        }

        /// <summary>
        /// Without a dispatcher, or when already on the dispatcher thread, the action runs inline.
        /// From any other thread it is queued with BeginInvoke, so the caller returns before the
        /// change has been applied.
        /// </summary>
        public void ModifyItemsCollection(Action modifyAction)
        {
            if (ItemsDispatcher == null)
            {
                modifyAction();
                return;
            }
            
            if (ItemsDispatcher.CheckAccess())
                modifyAction();
            else
                ItemsDispatcher.BeginInvoke(modifyAction);
        }

        public override void Dispose()
        {
            foreach (var sub in groupIsExpandedSubscriptions)
            {
                sub.Value.Dispose();
            }
            groupIsExpandedSubscriptions.Clear();

            if (Groups != null)
            {
                foreach (var group in Groups)
                {
                    group.Items.CollectionChanged -= ItemsCollectionChanged;
                }
            }

            base.Dispose();
        }

        /// <summary>
        /// Collapsing removes each of the group's items by value, while expanding inserts the
        /// group's current items directly after its header.
        /// </summary>
        private void OnIsExpandedChanged(TGroup group, bool isExpanded)
        {
            ModifyItemsCollection(() =>
            {
                lock (ItemsCollection.ItemsLock)
                {
                    var items = group.Items.ToList();

                    if (isExpanded)
                    {
                        InsertItems(group, items, GetGroupIndex(group));
                    }
                    else
                    {
                        RemoveItemsFromCollection(items);
                    }
                }
            });
        }

        /// <summary>
        /// Each target index is the header index plus one plus the index within the derived list.
        /// For example, with a header at index 4 and an item added at derived index 2, the item is
        /// inserted at 4 + 1 + 2 = 7. Actions not listed here, such as Replace, are ignored.
        /// </summary>
        private void ItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    ModifyItemsCollection(() =>
                    {
                        lock (ItemsCollection.ItemsLock)
                        {
                            var group = GetGroup(sender);
                            InsertItems(group, e.NewItems.Cast<TItem>().ToList(), GetGroupIndex(group) + e.NewStartingIndex);
                        }
                    });
                    return;
                case NotifyCollectionChangedAction.Move:
                    ModifyItemsCollection(() =>
                    {
                        lock (ItemsCollection.ItemsLock)
                        {
                            var group = GetGroup(sender);
                            int groupIndex = GetGroupIndex(group);
                            MoveItems(group, groupIndex + e.OldStartingIndex, groupIndex + e.NewStartingIndex);
                        }
                    });
                    return;
                case NotifyCollectionChangedAction.Remove:
                    ModifyItemsCollection(() =>
                    {
                        lock (ItemsCollection.ItemsLock)
                        {
                            var group = GetGroup(sender);
                            RemoveItemsByIndex(group, GetGroupIndex(group) + e.OldStartingIndex);
                        }
                    });
                    return;
                case NotifyCollectionChangedAction.Reset:
                    ModifyItemsCollection(() =>
                    {
                        lock (ItemsCollection.ItemsLock)
                        {
                            var group = GetGroup(sender);
                            var groupIndex = GetGroupIndex(group);
                            // Removes the run of items after the header up to the next non-item
                            // entry or the end of the list, then inserts the derived list's
                            // current contents in its place.
                            while (groupIndex < ItemsCollection.Count && ItemsCollection[groupIndex] is TItem)
                                ItemsCollection.RemoveAt(groupIndex);
                            InsertItems(group, (sender as IReactiveDerivedList<TItem>)?.ToList(), groupIndex);
                        }
                    });
                    return;
            }
        }

        /// <summary>
        /// Matches by reference against each group's derived list, and returns null when the sender
        /// belongs to no group.
        /// </summary>
        private TGroup GetGroup(object entriesCollection)
        {
            return Groups.FirstOrDefault(i => i.Items == entriesCollection);
        }

        /// <summary>
        /// Nothing moves while the group is collapsed, because its items are not in the flat list.
        /// </summary>
        private void MoveItems(TGroup group, int oldIndex, int newIndex)
        {
            if (group.IsExpanded)
            {
                // It is item, not group section header
                if (ItemsCollection[oldIndex] is TItem)
                {
                    ItemsCollection.Move(oldIndex, newIndex);
                }
            }
        }

        /// <summary>
        /// A collapsed group has no items in the flat list, so nothing is removed. An index out of
        /// range is logged instead of being thrown.
        /// </summary>
        private void RemoveItemsByIndex(TGroup parentGroup, int itemIndex)
        {
            try
            {
                if (parentGroup.IsExpanded)
                {
                    ItemsCollection.RemoveAt(itemIndex);
                }
            }
            catch (ArgumentOutOfRangeException ex)
            {
                ExceptionLogger.Log(ex, true);
            }
        }

        /// <summary>
        /// Each item is removed by value, and only its first match in the flat list is removed.
        /// </summary>
        private void RemoveItemsFromCollection(IEnumerable<ReactiveObject> itemsToRemove)
        {
            foreach (var item in itemsToRemove)
                ItemsCollection.Remove(item);
        }

        /// <summary>
        /// Returns the position just after the header. If the group is not in the list, IndexOf
        /// gives -1 and the result is 0.
        /// </summary>
        private int GetGroupIndex(TGroup @group)
        {
            return ItemsCollection.IndexOf(@group) + 1;
        }
        
        /// <summary>
        /// Each insert moves the start forward by one, so the items keep their order. IsExpanded is
        /// checked for every item, and when the group is collapsed nothing is inserted.
        /// </summary>
        private void InsertItems(TGroup @group, List<TItem> itemsToInserting, int startingIndex)
        {
            foreach (var item in itemsToInserting)
            {
                if (@group.IsExpanded)
                {
                    ItemsCollection.Insert(startingIndex, item);
                    startingIndex++;
                }
            }
        }

        /// <summary>
        /// Serializes a subclass's changes to ItemSource across threads. It does not move the work
        /// onto ItemsDispatcher.
        /// </summary>
        protected void ModifyItemSourceCollection(Action modifyAction)
        {
            lock (itemSourceModifyLocker)
            {
                modifyAction();
            }
        }
    }
}
