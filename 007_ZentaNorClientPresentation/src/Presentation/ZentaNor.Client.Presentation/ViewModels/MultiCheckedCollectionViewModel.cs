/*
 * Wraps a list of item view models and adds range selection on top of single checks. An item whose
 * IsChecked changes becomes the anchor, and an item whose IsMultiChecked flag is raised checks
 * every supported item between the anchor and itself. Repeated range requests from the same anchor
 * grow or shrink the checked block, and a change of direction clears all checks first. Item
 * notifications arrive through ReactiveList.ItemChanged, which produces events only when change
 * tracking is enabled, so the selection logic depends on the constructor flag.
 */
using ZentaNor.Client.Common.Extensions;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using ZentaNor.Client.Presentation.Tools;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class MultiCheckedCollectionViewModel : ReactiveObject
    {
        private const string CHECKED_FIELD_NAME = nameof(BaseListItemViewModel.IsChecked);
        private const string MULTI_CHECKED_FIELD_NAME = nameof(BaseListItemViewModel.IsMultiChecked);

        public ReactiveList<BaseListItemViewModel> Items
        {
            get => items;
            set => this.RaiseAndSetIfChanged(ref items, value, nameof(Items));
        }

        public MultiCheckedCollectionViewModel(IEnumerable<BaseListItemViewModel> items, bool changeTrackingEnabled = false)
        {
            Items = new ReactiveList<BaseListItemViewModel>(items) { ChangeTrackingEnabled = changeTrackingEnabled };
            
            Items.ItemChanged.Subscribe(changedElement =>
            {
                if (changedElement.PropertyName == CHECKED_FIELD_NAME)
                {
                    lastCheckedElementsList = changedElement.Sender;
                    return;
                }

                if (changedElement.PropertyName == MULTI_CHECKED_FIELD_NAME)
                {
                   MultiCheck(changedElement.Sender);
                }
            });
        }
        
        /// <summary>
        /// ToList takes a snapshot before the items are changed.
        /// </summary>
        public void ClearCheckedElemets()
        {
            Items.Where(v => v.IsChecked).ToList().ForEach(vi => vi.IsChecked = false);
        }

        /// <summary>
        /// The IsMultiChecked flag is reset at once so the item can request another range. Example
        /// going down: anchor at 2, previous range end at 6, new request at 4. Positions 4 to 6 are
        /// unchecked, then 2 to 4 are checked, leaving 2 through 4. Going up: anchor at 8, previous
        /// end at 3, request at 5. Positions 3 and 4 are unchecked, then 5 to 8 are checked.
        /// </summary>
        private void MultiCheck(BaseListItemViewModel multiCheckElement)
        {
            // The anchor is saved because checking and unchecking items below raises IsChecked
            // changes that the subscription records as a new anchor; it is restored at the end.
            var tempLastCheckedElementsList = lastCheckedElementsList;
            multiCheckElement.IsMultiChecked = false;
            if (lastCheckedElementsList == null)
            {
                lastCheckedElementsList = multiCheckElement;
                multiCheckElement.IsChecked = true;
                return;
            }
            
            // A range request on the anchor itself collapses the selection to that single item.
            if (lastCheckedElementsList == multiCheckElement)
            {
                UncheckRange(0, Items.Count);
                multiCheckElement.IsChecked = true;
                return;
            }
            
            var lastCheckedElementsListPosition = Items.IndexOf(lastCheckedElementsList);
            var multiCheckElementPosition = Items.IndexOf(multiCheckElement);
            // This is -1 when there was no earlier range request, and the guards below then skip
            // shrinking.
            var lastMultiCheckedElementPosition = Items.IndexOf(lastMultiCheckedElement);

            if (lastCheckedElementsListPosition < multiCheckElementPosition)
            {
                // Switching direction from the last range request discards the previous block
                // before the new one is checked.
                if (previousDirection != CheckingDirection.Down && previousDirection != CheckingDirection.None)
                {
                    UncheckRange(0, Items.Count);
                }
                
                if (multiCheckElementPosition < lastMultiCheckedElementPosition
                    && lastMultiCheckedElementPosition != -1)
                {
                    UncheckRange(multiCheckElementPosition, lastMultiCheckedElementPosition + 1);
                }

                CheckRange(lastCheckedElementsListPosition, multiCheckElementPosition);

                previousDirection = CheckingDirection.Down;
            }
            else
            {
                if (previousDirection != CheckingDirection.Up && previousDirection != CheckingDirection.None)
                {
                    UncheckRange(0, Items.Count);
                }

                if (multiCheckElementPosition > lastMultiCheckedElementPosition
                    && lastMultiCheckedElementPosition != -1)
                {
                    UncheckRange(lastMultiCheckedElementPosition, multiCheckElementPosition);
                }

                CheckRange(lastCheckedElementsListPosition, multiCheckElementPosition);

                previousDirection = CheckingDirection.Up;
            }

            lastMultiCheckedElement = multiCheckElement;
            lastCheckedElementsList = tempLastCheckedElementsList;
        }

        /// <summary>
        /// Checks positions between the two arguments in either order, with both ends included, and
        /// skips items not supported by the current application.
        /// </summary>
        private void CheckRange(int startPosition, int endPosition)
        {
            var reverse = Math.Min(startPosition, endPosition);

            for (var i = Math.Max(startPosition, endPosition); reverse <= i; reverse++)
            {
                if (!Items[reverse].IsChecked && Items[reverse].IsCurrentAppSupported)
                {
                    Items[reverse].IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Unlike CheckRange, the larger position is excluded, which is why the downward shrink
        /// passes lastMultiCheckedElementPosition + 1.
        /// </summary>
        private void UncheckRange(int startPosition, int endPosition)
        {
            var reverse = Math.Min(startPosition, endPosition);

            for (var i = Math.Max(startPosition, endPosition); reverse < i; reverse++)
            {
                if (Items[reverse].IsChecked)
                {
                    Items[reverse].IsChecked = false;
                }
            }
        }

        private BaseListItemViewModel lastMultiCheckedElement;
        /// <summary>
        /// Anchor for range requests: the item whose IsChecked last changed outside MultiCheck.
        /// </summary>
        private BaseListItemViewModel lastCheckedElementsList;

        /// <summary>
        /// Direction of the last range request; None until the first one.
        /// </summary>
        private CheckingDirection previousDirection = CheckingDirection.None;
        
        private ReactiveList<BaseListItemViewModel> items;
        
        private enum CheckingDirection
        {
            None,
            Up,
            Down
        }
    }
}
