/*
 * Code-behind for the notification window. It connects a NotificationWindowViewModel to the
 * window's close action and list scrolling. It hides the window rather than closing it, mirrors
 * visibility back into the view model, and manages the settings context menu.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZentaNor.Client.Common.Models;
using ZentaNor.Client.Presentation;
using ZentaNor.Client.Presentation.Tools;
using ZentaNor.SyncClient.Infrastructure.Helpers;
using ZentaNor.SyncClient.ViewModels;

namespace ZentaNor.SyncClient.Views
{
    public partial class NotificationWindow
    {
        public NotificationWindow()
        {
            InitializeComponent();
            DataContextChanged += NotificationWindow_DataContextChanged;
        }

        /// <summary>
        /// Ignores data contexts of any other type. For a NotificationWindowViewModel it installs
        /// Close as the close action and scrolls the item list to the top whenever either the
        /// home-page or the recent-documents command fires.
        /// </summary>
        void NotificationWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(DataContext is NotificationWindowViewModel vm)) return;
            vm.CloseAction = Close;
            DataContext = vm;

            vm.ShowHomePageItemsCommand.Merge(vm.ShowRecentDocumentsCommand)
                                       .Subscribe(_ => ItemsListScroll.ScrollToTop());
        }

        private void WindowActivated(object sender, EventArgs e) => StartupPositionCalculator.SetWindowStartupPosition(this);

        private void SettingsElementClick(object sender, MouseButtonEventArgs e)
        {
            // Only the left button opens the settings menu.
            if (e.ChangedButton != MouseButton.Left) return;

            OpenSettingsContextMenu();
        }

        private void OpenSettingsContextMenu()
        {
            var elem = SettingsContextMenuOwner;
            elem.ContextMenu.DataContext = DataContext; //We need to redefine DataContext for context menu, because ContextMenu is not part of the visual tree.
            elem.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            elem.ContextMenu.PlacementTarget = elem;
            elem.ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Losing focus hides the window instead of closing it.
        /// </summary>
        private void WindowDeactivated(object sender, EventArgs e) => Hide();

        /// <summary>
        /// Keeps the view model's IsWindowDisplayed in step with the window's actual visibility,
        /// including hides from deactivation and closing.
        /// </summary>
        private void WindowIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) => ((NotificationWindowViewModel)DataContext).IsWindowDisplayed = IsVisible;

        /// <summary>
        /// Cancelling the close and hiding keeps this window instance alive, so it can be shown
        /// again later.
        /// </summary>
        private void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }

        /// <summary>
        /// A double-click on a header toggles the nearest Expander above the clicked element;
        /// single clicks are ignored.
        /// </summary>
        private void HeaderSiteMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount != 2) return;
            var element = (sender as DependencyObject)?.GetVisualParent<Expander>();
            if (element != null)
                element.IsExpanded = !element.IsExpanded;
        }

        /// <summary>
        /// Re-reads the visibility bindings of the quarantine-folder item and its separator each
        /// time the menu opens, so they reflect the current state rather than the state when the
        /// bindings were last evaluated.
        /// </summary>
        private void OnOpenedContextMenu(object sender, RoutedEventArgs e)
        {
            OpenQuarantineMenuFolderItem.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
            OpenQuarantineFolderSeparator.GetBindingExpression(VisibilityProperty)?.UpdateTarget();
        }
    }
}
