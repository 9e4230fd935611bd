/*
 * Code-behind for a ListView of directory items bound to an NdItemsListViewModel. It clears the
 * selection on clicks in empty space, scrolls to the first item and reapplies GridViewSort
 * whenever bound data updates, and runs Open on double-click. Context menus are opened by hand:
 * the default opening is always suppressed, and a menu is shown only for allowed selections. It is
 * placed at the mouse pointer, or, after the Apps key, below the item or relative to the list
 * depending on whether the item is on screen.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.ViewModels.ItemContent.DirectoryContent;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;
using DataTransferEventArgs = System.Windows.Data.DataTransferEventArgs;

namespace ZentaNor.Client.Presentation.Controls
{
    public partial class NdItemsViewListControl
    {
        public static DependencyProperty IsContextMenuEnabledProperty = DependencyProperty.Register("IsListItemContextMenuEnabled", typeof(bool), typeof(NdItemsViewListControl), new PropertyMetadata(false));
        public static DependencyProperty SetTopMenuItemAsDefaultProperty = DependencyProperty.Register("SetTopMenuItemAsDefault", typeof(bool), typeof(NdItemsViewListControl), new PropertyMetadata(false));
        /// <summary>
        /// True unless the Apps key was pressed since the last keyboard-opened menu. It is reset to
        /// true after each such menu.
        /// </summary>
        private bool contextMenuCalledByMouse;
        /// <summary>
        /// Lets the list take focus on its first data update only.
        /// </summary>
        private bool canFocusFolderView;

        public NdItemsViewListControl()
        {
            canFocusFolderView = true;
            contextMenuCalledByMouse = true;
            InitializeComponent();
        }

        public bool IsListItemContextMenuEnabled
        {
            get { return (bool)GetValue(IsContextMenuEnabledProperty); }
            set { SetValue(IsContextMenuEnabledProperty, value); }
        }

        public bool SetTopMenuItemAsDefault
        {
            get { return (bool)GetValue(SetTopMenuItemAsDefaultProperty); }
            set { SetValue(SetTopMenuItemAsDefaultProperty, value); }
        }

        public bool IsContainerFocusable { get; set; }

        private void FolderView_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var listView = sender as ListView;
            // A ScrollViewer as the source means the click hit the list's background rather than
            // an item, so clicks on rows keep their normal selection.
            if (listView != null && e.OriginalSource is ScrollViewer)
            {
                listView.UnselectAll();
                e.Handled = true;
            }
        }

        private void FolderViewOnTargetUpdated(object sender, DataTransferEventArgs e)
        {
            var folderView = sender as ListView;
            if (folderView != null && folderView.Items.Count > 0)
            {
                folderView.ScrollIntoView(folderView.Items[0]);
                // Focus is taken once at most, and never when IsContainerFocusable is set.
                if (canFocusFolderView && !IsContainerFocusable)
                {
                    FolderView.Focus();
                    canFocusFolderView = false;
                }

                Tools.GridViewSort.RedrawSortGlyph(FolderView);
                Tools.GridViewSort.ApplySort(FolderView);
            }
        }

        private void NdItemsViewListControlKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Apps)
            {
                contextMenuCalledByMouse = false;
            }
        }

        private void ListViewItemContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The event is always marked handled so the default menu does not open. The menu is
            // opened below only when the rules pass.
            e.Handled = true;
            var selectedItemCount = FolderView.SelectedItems.Cast<DirectoryContentItemViewModel>().ToList();
            var containsFolder = selectedItemCount.Any(item => item is FileItemViewModel);
            var containsFile = selectedItemCount.Any(item => item is NdContainerContentItemViewModel);

            // The menu opens in two cases. The first is when context menus are enabled and a
            // FileItemViewModel is selected, with either a single selection or
            // EnableMultiSelectedContextMenu. The second is when an
            // NdContainerContentItemViewModel is the only selected item.
            if ((IsListItemContextMenuEnabled && containsFolder && (selectedItemCount.Count == 1 || ((NdItemsListViewModel)DataContext).EnableMultiSelectedContextMenu)) || (containsFile && selectedItemCount.Count == 1))
            {
                var listViewItem = sender as ListViewItem;
                listViewItem.ContextMenu.PlacementTarget = listViewItem;
                listViewItem.ContextMenu.IsEnabled = true;

                if (contextMenuCalledByMouse)
                {
                    listViewItem.ContextMenu.Placement = PlacementMode.MousePoint;
                }
                else
                {
                    // A keyboard-opened menu attaches below the item if the item is on screen.
                    // Otherwise it attaches to the list itself, so it is not placed at an
                    // off-screen row.
                    if (CheckIsItemVisibleInContainer(listViewItem, FolderView))
                    {
                        listViewItem.ContextMenu.PlacementTarget = listViewItem;
                        listViewItem.ContextMenu.Placement = PlacementMode.Bottom;
                    }
                    else
                    {
                        listViewItem.ContextMenu.PlacementTarget = FolderView;
                        listViewItem.ContextMenu.Placement = PlacementMode.Relative;
                    }

                    contextMenuCalledByMouse = true;
                }

                listViewItem.ContextMenu.IsOpen = true;
            }
        }

        private bool CheckIsItemVisibleInContainer(FrameworkElement element, FrameworkElement container)
        {
            if (!element.IsVisible)
            {
                return false;
            }

            Rect bounds = element.TransformToAncestor(container).TransformBounds(new Rect(0.0, 0.0, element.ActualWidth, element.ActualHeight));
            Rect rect = new Rect(0.0, 0.0, container.ActualWidth, container.ActualHeight);
            // Partial visibility counts. With a 200x100 container, an item spanning y 90 to 110
            // has its top-left corner inside and passes, while one starting at y 120 fails.
            return rect.Contains(bounds.TopLeft) || rect.Contains(bounds.BottomRight);
        }

        private void ListViewItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var viewmodel = (NdItemsListViewModel)DataContext;
            var item = (ListViewItem)sender;
            // A double-click is ignored while a selected item is being renamed.
            if (!viewmodel.HasSelectedItemWithActiveRenamingProcess)
                ((ICommand)viewmodel.Open).Execute(item.Content);
        }
    }
}
