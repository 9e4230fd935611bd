/*
 * Turns an MtObservableCollection's CollectionChanged event into an observable of its event
 * arguments.
 */
using System;
using System.Collections.Specialized;
using System.Reactive.Linq;

namespace ZentaNor.Client.Presentation.Tools
{
    public static class CollectionChangedExtensions
    {
        /// <summary>Tells each change of the collection; a missing collection never changes.</summary>
        public static IObservable<NotifyCollectionChangedEventArgs> CollectionChangedObservable<T>(this MtObservableCollection<T> collection)
        {
            if (collection == null)
            {
                // Never emits and never completes, so subscribers simply get nothing.
                return Observable.Never<NotifyCollectionChangedEventArgs>();
            }

            // Each subscription attaches its own handler and removes it when disposed.
            return Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                    handler => collection.CollectionChanged += handler,
                    handler => collection.CollectionChanged -= handler)
                .Select(pattern => pattern.EventArgs);
        }
    }
}
