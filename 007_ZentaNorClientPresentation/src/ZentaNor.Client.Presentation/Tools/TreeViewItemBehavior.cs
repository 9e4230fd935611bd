/*
 * Attached bool property for a TreeViewItem that calls BringIntoView whenever the property changes
 * to true. The callback reads only this property, not IsSelected, so it fires whenever whatever
 * sets or binds the property turns it true.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Tools
{
    public static class TreeViewItemBehavior
    {
        public static readonly DependencyProperty BringIntoViewWhenSelectedProperty =
            DependencyProperty.RegisterAttached("BringIntoViewWhenSelected", typeof(bool), typeof(TreeViewItemBehavior),
            new UIPropertyMetadata(false, OnBringIntoViewWhenSelectedChanged));

        public static bool GetBringIntoViewWhenSelected(TreeViewItem treeViewItem)
        {
            return (bool)treeViewItem.GetValue(BringIntoViewWhenSelectedProperty);
        }

        public static void SetBringIntoViewWhenSelected(TreeViewItem treeViewItem, bool value)
        {
            treeViewItem.SetValue(BringIntoViewWhenSelectedProperty, value);
        }

        private static void OnBringIntoViewWhenSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Any element other than a TreeViewItem, or any non-bool value, is ignored.
            if (!(d is TreeViewItem item) || !(e.NewValue is bool))
            {
                return;
            }
            // A change to false does nothing, and setting true while it is already true raises no
            // change, so scrolling happens only on a false-to-true transition.
            if ((bool)e.NewValue)
            {
                item.BringIntoView();
            }
        }
    }
}
