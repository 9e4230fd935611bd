// Stand-in for ReactiveUI 6: ReactiveList and its interfaces, a list that tells its changes as
// INotifyCollectionChanged and as observables (items added and removed, count, emptiness), and with
// ChangeTrackingEnabled the property changes of its items (ItemChanged). Subclasses raise their own property
// changes through IReactiveObject (RaiseAndSetIfChanged).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;

namespace ReactiveUI
{
    /// <summary>
    /// This stub interface has only the added, removed, count and emptiness observables.
    /// ReactiveUI's interface also offers the before-change and moved streams, Changing and
    /// Changed, CountChanging and ShouldReset, so code that uses those cannot be run against this
    /// stub.
    /// </summary>
    public interface IReactiveNotifyCollectionChanged<out T>
    {
        IObservable<T> ItemsAdded { get; }

        IObservable<T> ItemsRemoved { get; }

        IObservable<int> CountChanged { get; }

        IObservable<bool> IsEmptyChanged { get; }

        bool IsEmpty { get; }

        IDisposable SuppressChangeNotifications();
    }

    /// <summary>
    /// ReactiveUI's interface also has an ItemChanging stream, raised before an item's property
    /// changes; this stub has only ItemChanged.
    /// </summary>
    public interface IReactiveNotifyCollectionItemChanged<out T>
    {
        IObservable<IReactivePropertyChangedEventArgs<T>> ItemChanged { get; }

        bool ChangeTrackingEnabled { get; set; }
    }

    public interface IReadOnlyReactiveList<out T> : IReadOnlyList<T>, IReactiveNotifyCollectionChanged<T>, IReactiveNotifyCollectionItemChanged<T>,
        INotifyCollectionChanged, INotifyPropertyChanged
    {
    }

    public interface IReactiveDerivedList<out T> : IReadOnlyReactiveList<T>, IDisposable
    {
    }

    /// <summary>
    /// ReactiveUI's IReactiveList also declares InsertRange and RemoveRange, which this stub
    /// interface leaves out.
    /// </summary>
    public interface IReactiveList<T> : IList<T>, IReactiveNotifyCollectionChanged<T>, IReactiveNotifyCollectionItemChanged<T>,
        INotifyCollectionChanged, INotifyPropertyChanged
    {
        void AddRange(IEnumerable<T> collection);

        void RemoveAll(IEnumerable<T> items);

        void Move(int oldIndex, int newIndex);

        void Reset();
    }

    public class ReactiveList<T> : IReactiveList<T>, IReadOnlyReactiveList<T>, IList, IReactiveObject
    {
        private readonly List<T> items = new List<T>();
        private readonly Subject<T> itemsAdded = new Subject<T>();
        private readonly Subject<T> itemsRemoved = new Subject<T>();
        private readonly Subject<int> countChanged = new Subject<int>();
        private readonly Subject<bool> isEmptyChanged = new Subject<bool>();
        private readonly Subject<IReactivePropertyChangedEventArgs<T>> itemChanged = new Subject<IReactivePropertyChangedEventArgs<T>>();
        private readonly Dictionary<object, Tracked> tracked = new Dictionary<object, Tracked>(new SameObject());
        private bool changeTrackingEnabled;
        private int suppressCount;
        private int countBeforeSuppress;

        public ReactiveList()
        {
        }

        public ReactiveList(IEnumerable<T> initialContents)
        {
            if (initialContents != null)
            {
                items.AddRange(initialContents);
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        public IObservable<T> ItemsAdded => itemsAdded;

        public IObservable<T> ItemsRemoved => itemsRemoved;

        public IObservable<int> CountChanged => countChanged;

        public IObservable<bool> IsEmptyChanged => isEmptyChanged;

        public IObservable<IReactivePropertyChangedEventArgs<T>> ItemChanged => itemChanged;

        /// <summary>When true, the property changes of the items are told by ItemChanged.</summary>
        public bool ChangeTrackingEnabled
        {
            get => changeTrackingEnabled;
            set
            {
                if (changeTrackingEnabled == value)
                {
                    return;
                }

                changeTrackingEnabled = value;
                if (value)
                {
                    items.ForEach(Track);
                }
                else
                {
                    foreach (var entry in tracked.Values)
                    {
                        entry.Subscription.Dispose();
                    }

                    tracked.Clear();
                }
            }
        }

        public int Count => items.Count;

        public bool IsEmpty => items.Count == 0;

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get => items[index];
            set
            {
                var old = items[index];
                Untrack(old);
                items[index] = value;
                Track(value);
                Notify(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index), Count);
            }
        }

        public virtual void Add(T item)
        {
            InsertItem(items.Count, item);
        }

        public virtual void Insert(int index, T item)
        {
            InsertItem(index, item);
        }

        public virtual bool Remove(T item)
        {
            var index = items.IndexOf(item);
            if (index < 0)
            {
                return false;
            }

            RemoveItem(index);
            return true;
        }

        public virtual void RemoveAt(int index)
        {
            RemoveItem(index);
        }

        public virtual void Clear()
        {
            ResetItems(Enumerable.Empty<T>());
        }

        public virtual void AddRange(IEnumerable<T> collection)
        {
            InsertItems(items.Count, collection);
        }

        public virtual void RemoveAll(IEnumerable<T> itemsToRemove)
        {
            foreach (var item in itemsToRemove.ToList())
            {
                var index = items.IndexOf(item);
                if (index >= 0)
                {
                    RemoveItem(index);
                }
            }
        }

        public virtual void Move(int oldIndex, int newIndex)
        {
            MoveItem(oldIndex, newIndex);
        }

        /// <summary>Tells every observer that the whole list has changed.</summary>
        public void Reset()
        {
            NotifyReset(Count);
        }

        /// <summary>Holds the change notifications back until the result is disposed, then tells one reset.</summary>
        public IDisposable SuppressChangeNotifications()
        {
            if (suppressCount++ == 0)
            {
                countBeforeSuppress = Count;
            }

            return Disposable.Create(() =>
            {
                if (--suppressCount == 0)
                {
                    NotifyReset(countBeforeSuppress);
                }
            });
        }

        public bool Contains(T item) => items.Contains(item);

        public int IndexOf(T item) => items.IndexOf(item);

        public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

        internal void InsertItem(int index, T item)
        {
            var oldCount = Count;
            items.Insert(index, item);
            Track(item);
            Notify(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index), oldCount);
        }

        internal void RemoveItem(int index)
        {
            var oldCount = Count;
            var item = items[index];
            items.RemoveAt(index);
            Untrack(item);
            Notify(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index), oldCount);
        }

        internal void MoveItem(int oldIndex, int newIndex)
        {
            var item = items[oldIndex];
            items.RemoveAt(oldIndex);
            items.Insert(newIndex, item);
            Notify(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, newIndex, oldIndex), Count);
        }

        /// <summary>Replaces the whole content and tells one reset (after telling the removed items).</summary>
        internal void ResetItems(IEnumerable<T> newItems)
        {
            var oldCount = Count;
            var removed = items.ToList();
            removed.ForEach(Untrack);
            items.Clear();
            items.AddRange(newItems);
            items.ForEach(Track);
            if (suppressCount == 0)
            {
                removed.ForEach(itemsRemoved.OnNext);
            }

            NotifyReset(oldCount);
        }

        private void InsertItems(int index, IEnumerable<T> collection)
        {
            var newItems = collection.ToList();
            if (newItems.Count == 0)
            {
                return;
            }

            if (!RxApp.SupportsRangeNotifications || suppressCount > 0)
            {
                foreach (var item in newItems)
                {
                    InsertItem(index++, item);
                }

                return;
            }

            var oldCount = Count;
            items.InsertRange(index, newItems);
            newItems.ForEach(Track);
            Notify(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems, index), oldCount);
        }

        private void NotifyReset(int oldCount)
        {
            if (suppressCount > 0)
            {
                return;
            }

            Notify(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset), oldCount);
        }

        private void Notify(NotifyCollectionChangedEventArgs e, int oldCount)
        {
            if (suppressCount > 0)
            {
                return;
            }

            CollectionChanged?.Invoke(this, e);

            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (T item in e.OldItems)
                {
                    itemsRemoved.OnNext(item);
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (T item in e.NewItems)
                {
                    itemsAdded.OnNext(item);
                }
            }

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            if (oldCount != Count)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Count)));
                countChanged.OnNext(Count);
            }

            if ((oldCount == 0) != IsEmpty)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEmpty)));
                isEmptyChanged.OnNext(IsEmpty);
            }
        }

        private void Track(T item)
        {
            if (!changeTrackingEnabled || !(item is INotifyPropertyChanged notifying))
            {
                return;
            }

            if (tracked.TryGetValue(item, out var entry))
            {
                entry.References++;
                return;
            }

            PropertyChangedEventHandler handler = (sender, e) => itemChanged.OnNext(new ReactivePropertyChangedEventArgs<T>(item, e.PropertyName));
            notifying.PropertyChanged += handler;
            tracked.Add(item, new Tracked { References = 1, Subscription = Disposable.Create(() => notifying.PropertyChanged -= handler) });
        }

        private void Untrack(T item)
        {
            if (item == null || !tracked.TryGetValue(item, out var entry))
            {
                return;
            }

            if (--entry.References == 0)
            {
                entry.Subscription.Dispose();
                tracked.Remove(item);
            }
        }

        private sealed class Tracked
        {
            public int References;
            public IDisposable Subscription;
        }

        private sealed class SameObject : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) => ReferenceEquals(x, y);

            public int GetHashCode(object obj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }

        void IReactiveObject.RaisePropertyChanging(string propertyName)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        void IReactiveObject.RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        bool IList.IsFixedSize => false;

        object IList.this[int index]
        {
            get => this[index];
            set => this[index] = (T)value;
        }

        int IList.Add(object value)
        {
            Add((T)value);
            return Count - 1;
        }

        bool IList.Contains(object value) => value is T item && Contains(item);

        int IList.IndexOf(object value) => value is T item ? IndexOf(item) : -1;

        void IList.Insert(int index, object value) => Insert(index, (T)value);

        void IList.Remove(object value)
        {
            if (value is T item)
            {
                Remove(item);
            }
        }

        bool ICollection.IsSynchronized => false;

        object ICollection.SyncRoot => ((ICollection)items).SyncRoot;

        void ICollection.CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
    }
}
