/*
 * Polls every subscribed item once a second and raises PropertyChanged on those whose tracked
 * values changed since the last check. The timer starts in the constructor. Each tick is posted to
 * the SynchronizationContext captured there, so Refresh runs on that thread when there is one.
 * Subscribe and Unsubscribe may be called from any thread; the list is shared with Refresh under a
 * lock. Initialize is meant to be called before Subscribe so that the first tick compares against
 * the item's current values.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ZentaNor.LorsaZa.Common.Interfaces;
using ZentaNor.LorsaZa.OutlookAddIn.Interfaces;
using IExceptionLogger = ZentaNor.Client.Common.Contracts.Interfaces.IExceptionLogger;

namespace ZentaNor.LorsaZa.OutlookAddIn
{
    /// <summary>
    /// Watches the items open in inspectors: when the subject, the recipients or the attachments of one change, the item
    /// raises PropertyChanged so that what is shown for it (the predicted filing locations) is refreshed.
    /// </summary>
    public class AutoRefreshService : IAutoRefreshService, IDisposable
    {
        /// <summary>
        /// First tick comes one interval after construction, then one every interval; a tick can
        /// still arrive after the context has gone idle until Dispose is called.
        /// </summary>
        public static readonly TimeSpan RefreshInterval = TimeSpan.FromSeconds(1);

        private readonly IExceptionLogger _exceptionLogger;
        private readonly List<IOutlookItem> _items = new List<IOutlookItem>();
        private readonly Timer _timer;
        /// <summary>
        /// Context of the thread that built the service; null when that thread has none, and ticks
        /// then run Refresh on a thread-pool thread.
        /// </summary>
        private readonly SynchronizationContext _syncContext;

        public AutoRefreshService(IExceptionLogger exceptionLogger)
        {
            _exceptionLogger = exceptionLogger;
            _syncContext = SynchronizationContext.Current;
            _timer = new Timer(_ =>
            {
                if (_syncContext != null)
                {
                    _syncContext.Post(s => Refresh(), null);
                }
                else
                {
                    Refresh();
                }
            }, null, RefreshInterval, RefreshInterval);
        }

        public void Initialize(IOutlookItem item)
        {
            // Only the side effect is wanted; the returned flag is dropped so a value set before
            // subscribing is not reported as a change.
            item.IsTrackingValueChanged();
        }

        public void Subscribe(IOutlookItem item)
        {
            lock (_items)
            {
                // Keeps an item from being refreshed, and its event raised, twice per tick when it
                // is subscribed again.
                if (!_items.Contains(item))
                {
                    _items.Add(item);
                }
            }
        }

        public void Unsubscribe(IOutlookItem item)
        {
            lock (_items)
            {
                _items.Remove(item);
            }
        }

        public void Refresh()
        {
            IOutlookItem[] items;
            lock (_items)
            {
                // A snapshot lets items subscribe or unsubscribe while the item calls below run
                // outside the lock.
                items = _items.ToArray();
            }

            foreach (var item in items)
            {
                try
                {
                    if (item.IsTrackingValueChanged())
                    {
                        item.InvokePropertyChangedEvent();
                    }
                }
                catch (Exception ex)
                {
                    // Each item is guarded on its own, so one failing item neither skips the rest
                    // nor lets an exception escape the timer callback.
                    _exceptionLogger.Log(ex);
                }
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
