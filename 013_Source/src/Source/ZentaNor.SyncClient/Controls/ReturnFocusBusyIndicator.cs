/*
 * A busy indicator that, whenever its busy state changes in either direction, queues a focus
 * request for a chosen element. This returns keyboard focus to that element around the busy
 * overlay.
 */
using System.Windows;
using System.Windows.Threading;
using Xceed.Wpf.Toolkit;

namespace ZentaNor.SyncClient.Controls
{
    public class ReturnFocusBusyIndicator : BusyIndicator
    {
        public static readonly DependencyProperty SetFocusToProperty =
            DependencyProperty.Register(nameof(SetFocusTo), typeof(UIElement), typeof(ReturnFocusBusyIndicator), new PropertyMetadata(null));

        public UIElement SetFocusTo
        {
            get
            {
                return (UIElement)GetValue(SetFocusToProperty);
            }
            set
            {
                SetValue(SetFocusToProperty, value);
            }
        }

        protected override void OnIsBusyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsBusyChanged(e);
            var setFocusTo = SetFocusTo;
            // With no target set, only the base behaviour runs.
            if (setFocusTo == null)
            {
                return;
            }

            // Queued at Input priority on the target's own dispatcher instead of focusing
            // directly, so the call runs after the work already queued ahead of it.
            setFocusTo.Dispatcher.BeginInvoke(
                DispatcherPriority.Input,
                new System.Action(() =>
                {
                    setFocusTo.Focus();
                }));
        }
    }
}
