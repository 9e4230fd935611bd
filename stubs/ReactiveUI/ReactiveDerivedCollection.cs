// Stand-in for ReactiveUI 6: CreateDerivedCollection, a read-only list that follows its source through a
// selector, a filter and an order: items added, removed, moved or reset in the source, and (when the source
// tracks them) items whose property changes bring them in, out of, or to another place in the filtered order.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace ReactiveUI
{
    public static class ReactiveDerivedCollectionMixin
    {
        public static IReactiveDerivedList<TNew> CreateDerivedCollection<T, TNew>(
            this IEnumerable<T> This,
            Func<T, TNew> selector,
            Func<T, bool> filter = null,
            Func<TNew, TNew, int> orderer = null,
            IScheduler scheduler = null)
        {
            return new ReactiveDerivedCollection<T, TNew>(This, selector, filter, orderer, scheduler ?? RxApp.MainThreadScheduler);
        }
    }

    /// <summary>
    /// The list-changing members inherited from ReactiveList (Add, Insert, Remove, RemoveAt, Clear,
    /// AddRange, RemoveAll, Move and the indexer setter) are not overridden here, so in this stub a
    /// caller can change a derived list directly; ReactiveUI's own derived collection throws
    /// InvalidOperationException on such calls, and its content follows only the source.
    /// </summary>
    internal sealed class ReactiveDerivedCollection<TSource, TValue> : ReactiveList<TValue>, IReactiveDerivedList<TValue>
    {
        private readonly IEnumerable<TSource> source;
        private readonly Func<TSource, TValue> selector;
        private readonly Func<TSource, bool> filter;
        private readonly Func<TValue, TValue, int> orderer;
        private readonly List<TSource> included = new List<TSource>();
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        public ReactiveDerivedCollection(
            IEnumerable<TSource> source,
            Func<TSource, TValue> selector,
            Func<TSource, bool> filter,
            Func<TValue, TValue, int> orderer,
            IScheduler scheduler)
        {
            this.source = source ?? throw new ArgumentNullException(nameof(source));
            this.selector = selector ?? throw new ArgumentNullException(nameof(selector));
            this.filter = filter ?? (_ => true);
            this.orderer = orderer;

            Rebuild();

            if (source is INotifyCollectionChanged notifying)
            {
                subscriptions.Add(Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                        handler => notifying.CollectionChanged += handler,
                        handler => notifying.CollectionChanged -= handler)
                    .ObserveOn(scheduler)
                    .Subscribe(e => OnSourceChanged(e.EventArgs)));
            }

            if (source is IReactiveNotifyCollectionItemChanged<TSource> tracking)
            {
                subscriptions.Add(tracking.ItemChanged.ObserveOn(scheduler).Subscribe(e => OnSourceItemChanged(e.Sender)));
            }
        }

        public void Dispose()
        {
            subscriptions.Dispose();
        }

        private void OnSourceChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                Rebuild();
                return;
            }

            if (e.Action == NotifyCollectionChangedAction.Move && orderer != null)
            {
                return;
            }

            foreach (TSource item in e.OldItems ?? new TSource[0])
            {
                RemoveSourceItem(item);
            }

            foreach (TSource item in e.NewItems ?? new TSource[0])
            {
                AddSourceItem(item);
            }
        }

        private void OnSourceItemChanged(TSource item)
        {
            var index = included.IndexOf(item);
            var passes = filter(item);
            if (index < 0)
            {
                if (passes && source.Contains(item))
                {
                    AddSourceItem(item);
                }

                return;
            }

            if (!passes)
            {
                RemoveSourceItem(item);
                return;
            }

            if (orderer == null)
            {
                return;
            }

            var value = this[index];
            var outOfOrder = (index > 0 && orderer(this[index - 1], value) > 0)
                || (index < Count - 1 && orderer(value, this[index + 1]) > 0);
            if (!outOfOrder)
            {
                return;
            }

            included.RemoveAt(index);
            var newIndex = SortedPosition(value, index);
            included.Insert(newIndex, item);
            MoveItem(index, newIndex);
        }

        private void AddSourceItem(TSource item)
        {
            if (!filter(item))
            {
                return;
            }

            var value = selector(item);
            var index = orderer != null ? SortedPosition(value, -1) : SourcePosition(item);
            included.Insert(index, item);
            InsertItem(index, value);
        }

        private void RemoveSourceItem(TSource item)
        {
            var index = included.IndexOf(item);
            if (index < 0)
            {
                return;
            }

            included.RemoveAt(index);
            RemoveItem(index);
        }

        /// <summary>The place of the value after the items that do not come after it; skip is a place left out of the comparison.</summary>
        private int SortedPosition(TValue value, int skip)
        {
            var position = 0;
            for (var i = 0; i < Count; i++)
            {
                if (i == skip)
                {
                    continue;
                }

                if (orderer(value, this[i]) < 0)
                {
                    break;
                }

                position++;
            }

            return position;
        }

        /// <summary>The place that keeps the source's order: the number of included items before it in the source.</summary>
        private int SourcePosition(TSource item)
        {
            var comparer = EqualityComparer<TSource>.Default;
            var position = 0;
            foreach (var sourceItem in source)
            {
                if (comparer.Equals(sourceItem, item))
                {
                    break;
                }

                if (included.Contains(sourceItem))
                {
                    position++;
                }
            }

            return Math.Min(position, included.Count);
        }

        private void Rebuild()
        {
            var pairs = source.Where(filter).Select(item => new KeyValuePair<TSource, TValue>(item, selector(item)));
            if (orderer != null)
            {
                pairs = pairs.OrderBy(pair => pair.Value, Comparer<TValue>.Create((x, y) => orderer(x, y)));
            }

            var list = pairs.ToList();
            included.Clear();
            included.AddRange(list.Select(pair => pair.Key));
            ResetItems(list.Select(pair => pair.Value));
        }
    }
}
