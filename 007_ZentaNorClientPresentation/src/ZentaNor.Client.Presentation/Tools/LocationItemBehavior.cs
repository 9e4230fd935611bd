/*
 * Attached bool property for a LocationControl: when it turns true, the control is scrolled into
 * view and the BringIntoView flag on its BaseLocationViewModel data context is reset to false.
 * That reset turns the request into a one-shot trigger that can fire again later.
 */
using ZentaNor.Client.Presentation.Controls;
using ZentaNor.Client.Presentation.ViewModels;
using System.Windows;

namespace ZentaNor.Client.Presentation.Tools
{
    public static class LocationItemBehavior
    {
        public static readonly DependencyProperty BringIntoViewProperty =
            DependencyProperty.RegisterAttached("BringIntoView", typeof(bool), typeof(LocationItemBehavior),
            new UIPropertyMetadata(false, OnBringIntoViewChanged));

        public static bool GetBringIntoView(LocationControl item)
        {
            return (bool)item.GetValue(BringIntoViewProperty);
        }

        public static void SetBringIntoView(LocationControl item, bool value)
        {
            item.SetValue(BringIntoViewProperty, value);
        }

        private static void OnBringIntoViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Any element other than a LocationControl is ignored.
            var item = d as LocationControl;
            if (item == null)
            {
                return;
            }

            if (!(e.NewValue is bool))
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                // A later true can only raise this callback again once the value has gone back to
                // false. The cast throws if DataContext is not a BaseLocationViewModel.
                item.BringIntoView();
                ((BaseLocationViewModel)item.DataContext).BringIntoView = false;
            }
        }
    }
}
