/*
 * Keeps a capped, visible list of document-version notifications alongside an unbounded,
 * change-tracked backing list that holds each notification added. An added item joins the backing
 * list if it is not already there. It then joins the visible list unless an entry with the same
 * envelope id and version is present. After that the visible list is trimmed to maxItemsNumber,
 * keeping the highest LocalTicks. When a backed item's LocalTicks changes, it is offered to the
 * visible list again. Changing the cap trims or refills from the backing list, and Delete removes
 * from both lists and pulls in a replacement.
 */
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.ViewModels.ActivityCenter;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;
using System;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class DocumentVersionNotificationsList: ReactiveList<DocumentVersionNotificationViewModel>
    {
        /// <summary>
        /// Only change notifications for this property put an item back through placement; other
        /// property changes are ignored.
        /// </summary>
        const string LAST_UPDATED_TICKS_PROPERTY_NAME = nameof(DocumentVersionNotificationViewModel.LocalTicks);
        /// <summary>
        /// Holds every added notification until Clear or Delete; the list itself is the capped
        /// subset shown.
        /// </summary>
        readonly ReactiveList<DocumentVersionNotificationViewModel> originalCollection;
        int maxItemsNumber;

        public DocumentVersionNotificationsList(int maxItemsNumber, IExceptionLogger exceptionLogger)
        {
            this.maxItemsNumber = maxItemsNumber;
            // Change tracking makes ItemChanged fire for property changes of contained items,
            // which the subscription below depends on.
            this.originalCollection = new ReactiveList<DocumentVersionNotificationViewModel>
            {
                ChangeTrackingEnabled = true
            };

            this.originalCollection.ItemChanged.SubscribeUISafe(
                e =>
                {
                    var item = e.Sender;
                    // The Contains check drops events from items already deleted; passing false
                    // keeps the item from being added to the backing list a second time.
                    if (e.PropertyName == LAST_UPDATED_TICKS_PROPERTY_NAME && this.originalCollection.Contains(item))
                    {
                        this.Add(item, false);
                    }
                }, exceptionLogger);
        }

        public override void Add(DocumentVersionNotificationViewModel item)
        {
            // An item already in the backing list is only re-placed in the visible list, not
            // stored twice.
            var isNewItem = !this.originalCollection.Contains(item);

            this.Add(item, isNewItem);
        }

        /// <summary>
        /// Each item goes through Add on its own, so trimming runs after every item.
        /// </summary>
        public override void AddRange(IEnumerable<DocumentVersionNotificationViewModel> collection)
        {
            foreach (var viewModel in collection)
            {
                this.Add(viewModel);
            }
        }

        public void SetMaxItemsNumberAndReorderElements(int newMaxItemsNumber)
        {
            var oldMaxItemsNumber = this.maxItemsNumber;
            var newItemsNumber = newMaxItemsNumber;

            this.maxItemsNumber = newMaxItemsNumber;

            if (newItemsNumber == oldMaxItemsNumber)
            {
                return;
            }

            // A smaller cap only needs trimming; nothing is loaded.
            if (newItemsNumber < oldMaxItemsNumber)
            {
                this.DeleteExtraEntries();

                return;
            }

            // Example: raising the cap from 5 to 8 with 5 visible adds 3 items, those ranked 6th
            // to 8th newest in the backing list; Skip(this.Count) relies on the visible entries
            // being the newest ones.
            var elementsToAddNumber = newMaxItemsNumber - this.Count;

            var loadedElements = this.originalCollection
                                     .OrderByDescending(entry => entry.LocalTicks)
                                     .Skip(this.Count)
                                     .Take(elementsToAddNumber);

            this.AddRange(loadedElements);
        }

        public override void Clear()
        {
            // Both lists are emptied, so later items count as new again.
            base.Clear();

            this.originalCollection.Clear();
        }

        public ReactiveList<DocumentVersionNotificationViewModel> OriginalCollection => this.originalCollection;

        public void Delete(string id, int version)
        {
            // Matching is by envelope id and version number, not by reference.
            var documentToDelete = this.OriginalCollection.FirstOrDefault(e => e.EnvelopeId == id && e.VersionNumber == version);

            if (documentToDelete == null)
            {
                return;
            }

            this.OriginalCollection.Remove(documentToDelete);

            // If the item was only in the backing list, the visible list is unchanged and needs no
            // refill.
            if (!this.Contains(documentToDelete))
            {
                return;
            }

            this.Remove(documentToDelete);

            // Example: with a cap of 3 and 5 backed items, 4 remain after removal, and the third
            // newest is offered; if it is already visible, the duplicate check skips it.
            if (this.originalCollection.Count >= this.maxItemsNumber)
            {
                var elementToAdd = this.originalCollection
                    .OrderByDescending(entry => entry.LocalTicks)
                    .Skip(this.maxItemsNumber - 1)
                    .FirstOrDefault();

                this.Add(elementToAdd);
            }
        }

        void Add(DocumentVersionNotificationViewModel item, bool shouldAddToOrigianlCollection)
        {
            if (shouldAddToOrigianlCollection)
            {
                this.originalCollection.Add(item);
            }

            // Identity here is envelope id plus version, so a different instance of the same
            // version is not added twice.
            if (!this.DoesDocumentExistInCollection(item))
            {
                base.Add(item);
            }

            this.DeleteExtraEntries();
        }

        bool DoesDocumentExistInCollection(DocumentVersionNotificationViewModel item)
        {
            return this.Any(i => i.EnvelopeId == item.EnvelopeId && i.VersionNumber == item.VersionNumber);
        }

        void DeleteExtraEntries()
        {
            if (this.Count <= this.maxItemsNumber)
            {
                return;
            }

            // Sorting newest first and skipping the cap leaves exactly the oldest surplus entries
            // to remove.
            var entriesToDelete = this.OrderByDescending(entry => entry.LocalTicks).Skip(this.maxItemsNumber);

            foreach (var item in entriesToDelete)
            {
                this.Remove(item);
            }
        }
    }
}
