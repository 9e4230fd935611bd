using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace ZentaNor.Client.Presentation.Tools
{
    /// <summary>
    /// An <see cref="ObservableCollection{T}"/> that may be changed from any thread: each collection change is told to a
    /// handler that belongs to a dispatcher (a view's collection view) on that dispatcher's thread.
    /// </summary>
    public class MtObservableCollection<T> : ObservableCollection<T>
    {
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>Tells the collection's listeners that the selection it stands for changed (a reset).</summary>
        public void SelectedItemsChanged(object change)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var collectionChanged = CollectionChanged;
            if (collectionChanged == null)
            {
                return;
            }

            using (BlockReentrancy())
            {
                foreach (NotifyCollectionChangedEventHandler handler in collectionChanged.GetInvocationList())
                {
                    if (handler.Target is DispatcherObject dispatcherObject && !dispatcherObject.CheckAccess())
                    {
                        dispatcherObject.Dispatcher.Invoke(DispatcherPriority.DataBind, handler, this, e);
                    }
                    else
                    {
                        handler(this, e);
                    }
                }
            }
        }
    }
}
