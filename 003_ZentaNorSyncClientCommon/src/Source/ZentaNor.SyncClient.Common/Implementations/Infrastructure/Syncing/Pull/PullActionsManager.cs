/*
 * Holds pending pull actions in a list kept sorted by PullActionsToProcessComparer and hands them
 * out in that order to consumer threads. Producers call Add, while consumers block in
 * GetPullActionToProcess until an item arrives or CompleteAdding is called; after that, an empty
 * queue returns null. A single-slot semaphore guards the list, and two manual-reset events signal
 * "items available" and "queue empty". A counter of running Add calls keeps WaitUntilEmpty from
 * returning while a batch is still being inserted.
 */
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull
{
    public class PullActionsManager : IPullActionsManager
    {
        private readonly List<PullActionBase> sortedManagedPullActions;
        private readonly PullActionsToProcessComparer pullActionsComparer;
        /// <summary>
        /// Serves as a mutex around the list. The consumer loop releases and re-takes it explicitly
        /// around its wait.
        /// </summary>
        private readonly SemaphoreSlim manageLock;
        private readonly ManualResetEventSlim pullActionAvailableEvent;
        private readonly ManualResetEventSlim noPullActionsAvailableEvent;

        /// <summary>
        /// Marked volatile so that consumers see CompleteAdding without taking the lock.
        /// </summary>
        private volatile bool isAddingCompleted;
        private int ongoingAddingOperationsCount;

        public PullActionsManager()
        {
            manageLock = new SemaphoreSlim(1, 1);
            sortedManagedPullActions = new List<PullActionBase>();
            pullActionAvailableEvent = new ManualResetEventSlim(false);
            noPullActionsAvailableEvent = new ManualResetEventSlim(true);
            pullActionsComparer = new PullActionsToProcessComparer();
            isAddingCompleted = false;
        }

        /// <summary>
        /// Loops because the empty event can be set while an Add is still running. A cancelled
        /// token makes Wait throw OperationCanceledException to the caller.
        /// </summary>
        public void WaitUntilEmpty(CancellationToken token)
        {
            while (CheckIfHasOngoingAddingOperations() || CheckIfHasAnyPullAction())
                noPullActionsAvailableEvent.Wait(token);
        }

        public bool CheckIfHasAnyPullAction()
        {
            manageLock.Wait();

            try
            {
                return sortedManagedPullActions.Any();
            }
            finally
            {
                manageLock.Release();
            }
        }

        public void CompleteAdding()
        {
            isAddingCompleted = true;
            // Wakes any blocked consumers, which then leave their wait loop and take null if the
            // list is empty.
            pullActionAvailableEvent.Set();
        }

        public void Add(IEnumerable<PullActionBase> pullActions)
        {
            // Incremented before anything is inserted, so WaitUntilEmpty sees the batch even while
            // the list is still empty.
            Interlocked.Increment(ref ongoingAddingOperationsCount);

            try
            {
                var pullActionsToAdd = pullActions.ToList();
                pullActionsToAdd.Sort(pullActionsComparer);

                foreach (var pullActionToAdd in pullActionsToAdd)
                {
                    // The lock is taken per item, so consumers can take items between inserts of a
                    // large batch.
                    manageLock.Wait();

                    try
                    {
                        Insert(pullActionToAdd);

                        pullActionAvailableEvent.Set();
                        noPullActionsAvailableEvent.Reset();
                    }
                    finally
                    {
                        manageLock.Release();
                    }
                }
            }
            finally
            {
                Interlocked.Decrement(ref ongoingAddingOperationsCount);
            }
        }

        public PullActionBase GetPullActionToProcess(Action pullActionTakenAction, CancellationToken token)
        {
            // Cancellation while acquiring here throws to the caller, whereas cancellation during
            // the wait below returns null instead.
            manageLock.Wait(token);

            var isManageLockReleased = false;
            try
            {
                while (!sortedManagedPullActions.Any() && !isAddingCompleted)
                {
                    // Marks the queue empty for WaitUntilEmpty and arms the available event before
                    // the lock is released.
                    noPullActionsAvailableEvent.Set();
                    pullActionAvailableEvent.Reset();
                    // Re-checks after the reset. If CompleteAdding set the event just before the
                    // Reset, the event is set again so the wait below cannot block forever.
                    if (isAddingCompleted)
                        pullActionAvailableEvent.Set();
                    manageLock.Release();
                    // Tells the finally block whether to release. The flag stays true if
                    // cancellation strikes while the lock is not held.
                    isManageLockReleased = true;
                    try
                    {
                        pullActionAvailableEvent.Wait(token);

                        manageLock.Wait(token);
                    }
                    catch (OperationCanceledException)
                    {
                        return null;
                    }

                    isManageLockReleased = false;
                }

                // Reached with an empty list only after adding is complete, in which case
                // pullAction is null and null is returned.
                TryTake(out var pullAction);

                // The callback runs while the lock is still held, before any other consumer can
                // take an item.
                if (pullActionTakenAction != null)
                    pullActionTakenAction();

                if (!sortedManagedPullActions.Any())
                    noPullActionsAvailableEvent.Set();

                return pullAction;
            }
            finally
            {
                if (!isManageLockReleased)
                    manageLock.Release();
            }
        }

        private bool CheckIfHasOngoingAddingOperations()
        {
            // CompareExchange with equal values acts as an atomic read of the counter.
            return Interlocked.CompareExchange(ref ongoingAddingOperationsCount, 0, 0) != 0;
        }

        private bool TryTake(out PullActionBase pullAction)
        {
            // The list head is the lowest item by the comparer.
            pullAction = sortedManagedPullActions.FirstOrDefault();

            if (pullAction == null)
                return false;

            sortedManagedPullActions.Remove(pullAction);

            return true;
        }

        private void Insert(PullActionBase pullAction)
        {
            // Appending when the item is not below the tail skips the search and keeps items equal
            // to the tail in arrival order. For example, inserting an item that compares as 3 into
            // [1,3] appends it.
            if (sortedManagedPullActions.Count == 0 || pullActionsComparer.Compare(pullAction, sortedManagedPullActions.Last()) >= 0)
            {
                sortedManagedPullActions.Add(pullAction);
                return;
            }

            if (pullActionsComparer.Compare(pullAction, sortedManagedPullActions.First()) <= 0)
            {
                sortedManagedPullActions.Insert(0, pullAction);
                return;
            }

            // BinarySearch returns the complement of the insertion point when no equal item
            // exists. For [1,3,5] and 4 it returns ~2, so 4 is inserted at index 2.
            var index = sortedManagedPullActions.BinarySearch(pullAction, pullActionsComparer);
            if (index < 0)
                index = ~index;

            sortedManagedPullActions.Insert(index, pullAction);
        }
    }
}
