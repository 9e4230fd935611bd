/*
 * Keyboard and load handling for a ListView. Left and Right move the selection by one step within
 * bounds and focus the container of the selected item. Return routes the selected item's container
 * through the same handler a double-click would use, which runs the view model's Open command. On
 * Loaded, the sort glyph is redrawn through GridViewSort.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Presentation.ViewModels;

namespace ZentaNor.Client.Presentation.Tools
{
    public class ListViewInteractionBehavior : Behavior<ListView>
    {
        private ListView listView;
        protected override void OnAttached()
        {
            base.OnAttached();
            listView = AssociatedObject;

            // With no associated ListView no handlers are hooked, and the same null check in
            // OnDetaching skips unhooking.
            if(listView == null)
                return;

            listView.KeyDown += WrapPanelKeyDown;
            listView.Loaded += StackPanelItemsPanelTemplateOnLoaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if(listView == null)
                return;

            listView.KeyDown -= WrapPanelKeyDown;
            listView.Loaded -= StackPanelItemsPanelTemplateOnLoaded;
        }

        private void WrapPanelKeyDown(object sender, KeyEventArgs e)
        {
            if(listView.Items.Count <= 0)
                return;

            switch(e.Key)
            {
                case Key.Left:
                    // SelectedIndex is -1 with no selection and 0 at the first item, so Left
                    // leaves both unchanged, but the key is still marked handled below.
                    if(listView.SelectedIndex < 1)
                        break;

                    listView.SelectedIndex--;
                    break;

                case Key.Right:
                    // With 3 items, index 2 is the limit, so Right at the last item does not move
                    // the selection.
                    if(listView.SelectedIndex >= listView.Items.Count - 1)
                        break;

                    listView.SelectedIndex++;
                    break;

                case Key.Return:
                    e.Handled = true;
                    // The container is passed as the sender with no mouse arguments.
                    listView.SelectedItem.NullCheck(selectedItem => ListViewItemMouseDoubleClick(listView.ItemContainerGenerator.ContainerFromItem(selectedItem), null));
                    return;

                default:
                    return;
            }

            // Left and Right reach here even when the selection stayed put, so the key is always
            // marked handled.
            e.Handled = true;
            var listViewItem = listView.ItemContainerGenerator.ContainerFromItem(listView.SelectedItem) as ListViewItem;
            if(listViewItem != null)
                listViewItem.Focus();
        }

        private void ListViewItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The casts require the DataContext to be an NdItemsListViewModel and the sender a
            // ListViewItem; any other type throws InvalidCastException.
            var nDItemsListViewModel = (NdItemsListViewModel)listView.DataContext;
            var item = (ListViewItem)sender;

            // Opening is skipped while HasSelectedItemWithActiveRenamingProcess is true.
            if(nDItemsListViewModel.HasSelectedItemWithActiveRenamingProcess)
                return;

            nDItemsListViewModel.Open.Execute(item.Content);
        }

        private void StackPanelItemsPanelTemplateOnLoaded(object sender, RoutedEventArgs e)
        {
            GridViewSort.RedrawSortGlyph(listView);
        }
    }
}
