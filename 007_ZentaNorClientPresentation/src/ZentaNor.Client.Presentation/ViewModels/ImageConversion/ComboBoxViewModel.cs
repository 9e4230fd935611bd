/*
 * Holds the entries, the current selection, and the visibility and enabled state of a combo box
 * whose entries carry values of type TValue. Items are disabled or enabled by value or by
 * predicate, and selection follows rules that keep it on a usable entry. Both steps run under the
 * collection's ItemsLock. Consumers read the chosen value through ValueChanged rather than
 * watching SelectedItem themselves.
 */
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;
using System;
using System.Linq;

namespace ZentaNor.Client.Presentation.ViewModels.ImageConversion
{
    public class ComboBoxViewModel<TValue> : ViewModelReactiveObject
    {
        private SynchronizedObservableCollection<ComboBoxItemViewModel<TValue>> items;
        public SynchronizedObservableCollection<ComboBoxItemViewModel<TValue>> Items
        {
            get => items;
            set => this.RaiseAndSetIfChanged(ref items, value);
        }

        private ComboBoxItemViewModel<TValue> selectedItem;
        public ComboBoxItemViewModel<TValue> SelectedItem
        {
            get => selectedItem;
            set => this.RaiseAndSetIfChanged(ref selectedItem, value);
        }

        private bool isVisible;
        public bool IsVisible
        {
            get => isVisible;
            set => this.RaiseAndSetIfChanged(ref isVisible, value);
        }

        private bool isEnabled;
        public bool IsEnabled
        {
            get => isEnabled;
            set => this.RaiseAndSetIfChanged(ref isEnabled, value);
        }

        /// <summary>
        /// Emits the ItemValue of the newly selected entry after each SelectedItem change, as set
        /// up in the constructor.
        /// </summary>
        public IObservable<TValue> ValueChanged { get; set; }

        public ComboBoxViewModel()
        {
            // The collection is bound to the UI thread scheduler, so it is created here rather
            // than left to the setter.
            items = new SynchronizedObservableCollection<ComboBoxItemViewModel<TValue>>(RxApp.MainThreadScheduler);
            ValueChanged = this.ObservableForProperty(viewModel => viewModel.SelectedItem, item => item.ItemValue, false);
            // Set through the property, which raises a change notification; the backing field
            // would otherwise stay false.
            IsEnabled = true;
        }

        public void DisableItems(TValue itemValue)
        {
            // Treats two nulls as equal, so a null value can be disabled; otherwise it compares
            // with Equals on the item's value.
            DisableItems(value => value == null && itemValue == null || value != null && value.Equals(itemValue));
        }

        public void DisableItems(Func<TValue, bool> predicate)
        {
            lock (Items.ItemsLock)
            {
                foreach (var item in items.Where(item => predicate(item.ItemValue)))
                {
                    item.IsEnabled = false;
                }

                // Returns when nothing is selected or the selection is still enabled, so the
                // selection only moves if this call disabled it.
                if (SelectedItem?.IsEnabled != false) return;
                // Falls back to the first enabled entry, then to the first entry even if disabled,
                // and to null when the list is empty.
                SelectedItem = items.FirstOrDefault(item => item.IsEnabled) ?? items.FirstOrDefault();
            }
        }

        public void EnableItems(TValue itemValue)
        {
            EnableItems(value => value == null && itemValue == null || value != null && value.Equals(itemValue));
        }

        /// <summary>
        /// Unlike DisableItems, this never changes the selection.
        /// </summary>
        public void EnableItems(Func<TValue, bool> predicate)
        {
            lock (Items.ItemsLock)
            {
                foreach (var item in items.Where(item => predicate(item.ItemValue)))
                {
                    item.IsEnabled = true;
                }
            }
        }

        public void SelectItem(TValue itemValue)
        {
            lock (items.ItemsLock)
            {
                // A match is selected even if it is disabled.
                var matchingItem = Items.FirstOrDefault(item => item.ItemValue.Equals(itemValue));
                if (matchingItem != null)
                {
                    SelectedItem = matchingItem;
                }
                else if (SelectedItem == null)
                {
                    SelectedItem = Items.FirstOrDefault(item => item.IsEnabled);
                }
            }
        }
    }
}
