/*
 * Keeps a capped list of item view models with at most one item per EnvelopeId. Add and AddRange
 * add only items whose EnvelopeId is not yet present, then trim the list to the newest
 * maxItemsNumber items by LastUpdatedTimeUtc. Changes made through these overrides and Remove
 * happen under one lock.
 */
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;

namespace ZentaNor.SyncClient.ViewModels
{
    public class RecentlySyncedDocumentsList : ReactiveList<NdItemViewModelBase>
    {
        private readonly int maxItemsNumber;

        private readonly object lockObject = new object();

        public RecentlySyncedDocumentsList(int maxItemsNumber)
        {
            this.maxItemsNumber = maxItemsNumber;
        }

        public override void Add(NdItemViewModelBase item)
        {
            lock (lockObject)
            {
                // A duplicate EnvelopeId keeps the existing item and drops the new one, without
                // updating it.
                AddItemIfAbsent(item);

                DeleteExtraEntries();
            }
        }

        private void AddItemIfAbsent(NdItemViewModelBase item)
        {
            if (!DoesDocumentExistInCollection(item))
            {
                base.Add(item);
            }
        }

        private bool DoesDocumentExistInCollection(NdItemViewModelBase item)
        {
            return this.Any(i => i.EnvelopeId == item.EnvelopeId);
        }

        private void DeleteExtraEntries()
        {
            if (Count <= maxItemsNumber)
            {
                return;
            }

            // Keeps the newest entries: with a cap of 3 and 5 items, the two oldest are removed.
            // The sort buffers all items once enumeration starts, so removing inside the loop does
            // not change what is iterated. A just-added item older than all others can be removed
            // at once.
            foreach (var entriesToRemove in this.OrderByDescending(entry => entry.LastUpdatedTimeUtc).Skip(maxItemsNumber))
            {
                base.Remove(entriesToRemove);
            }
        }

        public override void AddRange(IEnumerable<NdItemViewModelBase> collection)
        {
            lock (lockObject)
            {
                foreach (var entry in collection)
                {
                    AddItemIfAbsent(entry);
                }

                DeleteExtraEntries();
            }
        }

        public override bool Remove(NdItemViewModelBase item)
        {
            lock (lockObject)
            {
                return base.Remove(item);
            }
        }

        public void Delete(string envelopeId)
        {
            // Does nothing when no item has this EnvelopeId; Remove takes the lock.
            var documentToRemove = this.FirstOrDefault(e => e.EnvelopeId == envelopeId);
            if (!(documentToRemove is null))
            {
                Remove(documentToRemove);
            }
        }
    }
}
