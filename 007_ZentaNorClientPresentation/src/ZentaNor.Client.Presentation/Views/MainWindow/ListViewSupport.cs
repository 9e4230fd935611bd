using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Views.MainWindow.UnclosableTabs
{
    /// <summary>
    /// Lets a list view's multi-selection follow a view model property, and the view model's list of selected items
    /// follow the list view's selection.
    /// </summary>
    public static class ListViewSupport
    {
        // true by default, as a list view's Extended selection mode, so that a view model without multi-selection changes it
        public static readonly DependencyProperty IsMultiSelectProperty = DependencyProperty.RegisterAttached(
            "IsMultiSelect", typeof(bool), typeof(ListViewSupport), new PropertyMetadata(true, OnIsMultiSelectChanged));

        public static bool GetIsMultiSelect(DependencyObject element) => (bool)element.GetValue(IsMultiSelectProperty);

        public static void SetIsMultiSelect(DependencyObject element, bool value) => element.SetValue(IsMultiSelectProperty, value);

        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.RegisterAttached(
            "SelectedItems", typeof(IList), typeof(ListViewSupport), new PropertyMetadata(null, OnSelectedItemsChanged));

        public static IList GetSelectedItems(DependencyObject element) => (IList)element.GetValue(SelectedItemsProperty);

        public static void SetSelectedItems(DependencyObject element, IList value) => element.SetValue(SelectedItemsProperty, value);

        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListView listView && e.OldValue == null)
            {
                listView.SelectionChanged += OnSelectionChanged;
            }
        }

        private static void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // the selection of a list's own items only, not of a combo box in an item's context menu
            var selectedItems = ReferenceEquals(e.OriginalSource, sender) ? GetSelectedItems((ListView)sender) : null;
            if (selectedItems == null)
            {
                return;
            }

            foreach (var item in e.RemovedItems)
            {
                selectedItems.Remove(item);
            }

            foreach (var item in e.AddedItems)
            {
                if (!selectedItems.Contains(item))
                {
                    selectedItems.Add(item);
                }
            }
        }

        private static void OnIsMultiSelectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListView listView)
            {
                listView.SelectionMode = (bool)e.NewValue ? SelectionMode.Extended : SelectionMode.Single;
            }
        }
    }
}
