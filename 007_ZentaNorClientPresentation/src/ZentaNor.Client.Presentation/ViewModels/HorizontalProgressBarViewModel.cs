/*
 * Tracks a batch of uploading mail items as a progress bar. Callers queue items with AddItems, and
 * each item leaves the queue when a MailItemProcessedMessage with the same id and an overlapping
 * location arrives, or when Reset or RemoveItems drops it. Count holds the total queued in the
 * current batch and the queue holds those still pending, so their difference is how many have
 * finished. Every change to the queue or Count runs under one SemaphoreSlim of size one. The
 * private helpers RemoveItem and UpdateUI take no lock and rely on the caller holding it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// This view model is for horizontal progress bar control
    /// </summary>
    public class HorizontalProgressBarViewModel : ViewModelReactiveObject
    {
        /// <summary>
        /// For item of the queque 
        /// </summary>
        private class Item
        {
            /// <summary>
            /// Item identifier
            /// </summary>
            public string Id { get; set; }
            /// <summary>
            /// Item locations
            /// </summary>
            public List<string> Locations { get; set; }
        }

        private readonly IEventStream globalEvents;
        /// <summary>
        /// Pending items; an item stays here until a matching processed message, Reset or
        /// RemoveItems removes it.
        /// </summary>
        private ObservablRangeCollection<Item> items;
        private int count;
        private float progress;
        private bool isVisible;
        private string progressLabel;
        /// <summary>
        /// Admits one holder at a time and is not reentrant, so code that holds it must call only
        /// the lock-free helpers.
        /// </summary>
        private SemaphoreSlim semaphore;

        /// <summary>
        /// Initialize default values
        /// </summary>
        /// <param name="globalEvents">Global event stream</param>
        /// <param name="exceptionLogger">>Log handled exception information.</param>
        public HorizontalProgressBarViewModel(IEventStream globalEvents, IExceptionLogger exceptionLogger)
        {
            this.globalEvents = globalEvents;
            this.items = new ObservablRangeCollection<Item>();
            this.semaphore = new SemaphoreSlim(1, 1);
            this.isVisible = false;
            // The filter removes the matching item under the lock and passes the message on only
            // if something was removed, so unmatched or repeated messages leave the bar unchanged.
            // The subscriber then takes the lock again to refresh the display.
            globalEvents.Of<MailItemProcessedMessage>()
                .Where(message =>
            {
                semaphore.Wait();
                try
                {
                    return RemoveItem(message.Id, message.Locaitons);
                }
                finally
                {
                    semaphore.Release();
                }
            })
            .SubscribeUISafe(x =>
            {
                semaphore.Wait();
                try
                {
                    UpdateUI();
                }
                finally
                {
                    semaphore.Release();
                }
            },
            exceptionLogger);
        }


        /// <summary>
        /// Update viem model progress model
        /// </summary>
        private void UpdateUI()
        {
            // An empty queue means the batch is finished or nothing was queued. The bar hides and
            // Count returns to zero, so the next AddItems starts a new batch instead of adding to
            // the old total.
            if (this.items.Count == 0 || Count == 0)
            {
                IsVisible = false;
                Count = 0;
                return;
            }
            // Example: after 4 items are added and 1 processed message arrives, 3 remain, so
            // currentCounter is 1 and Progress is 1 * 100 / 4 = 25. The division is integer, so 1
            // of 3 gives 33, not 33.3.
            var currentCounter = Count - items.Count;
            Progress = currentCounter * 100 / Count;
            ProgressLabel = string.Format(Resources.UploadingProgress, currentCounter, Count);
        }

        /// <summary>
        /// Add queue of items
        /// </summary>
        /// <param name="items">Queue of items to add</param>
        public void AddItems(List<Tuple<string, List<string>>> items)
        {
            this.semaphore.Wait();
            try
            {
                // Each tuple becomes one item, with Item1 as the id and Item2 as its locations.
                // Count grows by the number of tuples, so a duplicate tuple counts twice.
                this.items.AddRange(items.Select(x => new Item() { Id = x.Item1, Locations = x.Item2 }));
                Count += items.Count;
                UpdateUI();
                IsVisible = true;
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// Reset progress bar model
        /// </summary>
        /// <param name="items">Items failed</param>
        public void Reset(List<Tuple<string, List<string>>> items = null)
        {
            this.semaphore.Wait();
            try
            {
                // A null list changes nothing; the finally block still releases the lock.
                if (items == null)
                {
                    return;
                }
                foreach (var failedItem in items)
                {
                    // Failed items leave the total as well as the queue, so they are never shown
                    // as done. With 4 queued and 1 failed, Count becomes 3 and the bar reads 0 of
                    // 3.
                    if (RemoveItem(failedItem.Item1, failedItem.Item2))
                    {
                        Count--;
                    }
                }
                UpdateUI();
            }
            finally
            {
                semaphore.Release();
            }
        }

        /// <summary>
        /// Update progress bar after completing concurrent operations
        /// </summary>
        /// <param name="documentsId"></param>
        /// <param name="locationsId"></param>
        public void RemoveItems(List<string> documentsId, List<string> locationsId)
        {

            this.semaphore.Wait();
            // Removes each pending item whose id is absent from documentsId, provided it shares a
            // location with locationsId. Except also drops duplicate ids, so one pass removes at
            // most one item per id. ToList copies the ids first because RemoveItem changes the
            // collection being enumerated.
            foreach (var messageId in items
                .Select(x => x.Id)
                .Except(documentsId)
                .ToList())
            {
                if (RemoveItem(messageId, locationsId))
                {
                    Count--;
                }
            }
            UpdateUI();
            semaphore.Release();
        }

        /// <summary>
        /// Removes the first pending item with exactly this id and at least one location in
        /// messageLocations, and reports whether one was removed. Callers must hold the semaphore.
        /// </summary>
        private bool RemoveItem(string messageId, List<string> messageLocations)
        {
            Item discoveredItem = null;
            foreach (var item in items)
            {
                if (messageId.Equals(item.Id) && item.Locations.Any(x => messageLocations.Contains(x)))
                {
                    discoveredItem = item;
                    break;
                }
            }
            if (discoveredItem != null)
            {
                items.Remove(discoveredItem);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Property of count of items completed
        /// </summary>
        public int Count
        {
            // Total items in the current batch, finished ones included; only the unfinished ones
            // remain in the queue.
            get { return count; }
            set { this.RaiseAndSetIfChanged(ref count, value); }
        }

        /// <summary>
        /// Property of progress in percentage
        /// </summary>
        public float Progress
        {
            // Whole-number percentage set by UpdateUI from the finished share of Count.
            get { return progress; }
            set { this.RaiseAndSetIfChanged(ref progress, value); }
        }

        /// <summary>
        /// Property of parameter that defines if the control is visible
        /// </summary>
        public bool IsVisible
        {
            get { return isVisible; }
            set { this.RaiseAndSetIfChanged(ref isVisible, value); }
        }

        /// <summary>
        /// Property for indicating progress.
        /// </summary>
        public string ProgressLabel
        {
            get { return progressLabel; }
            set { this.RaiseAndSetIfChanged(ref progressLabel, value); }
        }
    }
}
