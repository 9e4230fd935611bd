/*
 * Observable collection whose item changes all run under one lock, and that lock is registered
 * with WPF binding, so bound views can read the collection while other threads change it. Each
 * protected Collection<T> override takes the lock, while AddRange and RemoveRange hold it for the
 * whole batch. Change events can be held back: between PostponeNotifications and
 * ResumeNotifications every event is queued, then replayed in its original order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Data;
using ZentaNor.Client.Common.Infrastructure;

namespace ZentaNor.Client.Presentation.Tools
{
    public class SynchronizedObservableCollection<T> : MtObservableCollection<T>, ISynchronizedObservableCollection
    {
        private readonly IScheduler scheduler;
        private readonly object @lock = new object();

        public Guid CollectionId { get; } = Guid.NewGuid();

        public SynchronizedObservableCollection(IScheduler scheduler)
        {
            this.scheduler = scheduler;
            // The registration runs on the supplied scheduler, so it happens on that scheduler's
            // thread. Until it runs, WPF does not know about the lock.
            this.scheduler.Schedule(() => BindingOperations.EnableCollectionSynchronization(this, @lock));
        }

        /// <summary>
        /// This is the same object the collection locks on internally. Callers can lock it to make
        /// several reads or writes atomic with the collection's own operations.
        /// </summary>
        public object ItemsLock
        {
            get { return @lock; }
        }

        protected override void ClearItems()
        {
            lock (@lock)
                base.ClearItems();
        }

        protected override void SetItem(int index, T item)
        {
            lock (@lock)
                base.SetItem(index, item);
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            lock (@lock)
                base.MoveItem(oldIndex, newIndex);
        }

        protected override void InsertItem(int index, T item)
        {
            lock (@lock)
                base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            lock (@lock)
                base.RemoveItem(index);
        }

        /// <summary>
        /// The list is copied under the lock, so enumerating the copy is not disturbed by later
        /// changes.
        /// </summary>
        public List<T> ToListSafe()
        {
            lock (@lock)
                return this.ToList();
        }

        /// <summary>
        /// Add re-enters the same lock through InsertItem, which works because C# locks are
        /// reentrant. Each item still raises its own Add event.
        /// </summary>
        public void AddRange(IEnumerable<T> collection)
        {
            lock (@lock)
                foreach (T i in collection)
                    Add(i);
        }

        /// <summary>
        /// Each Remove drops the first equal item. Items not found are skipped without error.
        /// </summary>
        public void RemoveRange(IEnumerable<T> collection)
        {
            lock (@lock)
                foreach (T i in collection)
                    Remove(i);
        }

        /// <summary>
        /// Goes straight to InsertItem, which takes the lock.
        /// </summary>
        public void Insert(int index, T item)
        {
            InsertItem(index, item);
        }

        /// <summary>
        /// Holds the events raised while notifications are postponed, in the order they were
        /// raised.
        /// </summary>
        private readonly List<NotifyCollectionChangedEventArgs> PostponedEvents = new List<NotifyCollectionChangedEventArgs>();

        private bool postponeNotifications;

        /// <summary>
        /// A separate lock guards the postpone flag and the event queue.
        /// </summary>
        private object eventLock = new object();

        public void PostponeNotifications()
        {
            lock (eventLock)
                postponeNotifications = true;
        }

        public void ResumeNotifications()
        {
            lock (eventLock)
            { 
                List<object> newItems = new List<object>();

                foreach (var item in PostponedEvents.Where(e => e.Action == NotifyCollectionChangedAction.Add))
                {
                    foreach (var args in item.NewItems)
                    {
                        newItems.Add(args);
                    }
                }

                var add = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems);

                List<object> oldItems = new List<object>();

                foreach (var item in PostponedEvents.Where(e => e.Action == NotifyCollectionChangedAction.Remove))
                {
                    foreach (var args in item.OldItems)
                    {
                        oldItems.Add(args);
                    }
                }

                var remove = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItems);

                // The flag is cleared before the replay, so OnCollectionChanged (re-entered under
                // the same lock) passes each queued event to the base instead of queueing it
                // again. Three queued Add events come out as three separate Add notifications.
                postponeNotifications = false;
                foreach (var postponedEvent in PostponedEvents)
                    OnCollectionChanged(postponedEvent);

                PostponedEvents.Clear();
            }
        }

        /// <summary>
        /// Every change notification passes through here, including those raised by the base class.
        /// This lets the postpone flag catch them all.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            lock (eventLock)
                if (postponeNotifications)
                    PostponedEvents.Add(e);
                else
                    base.OnCollectionChanged(e);
        }
    }
}
