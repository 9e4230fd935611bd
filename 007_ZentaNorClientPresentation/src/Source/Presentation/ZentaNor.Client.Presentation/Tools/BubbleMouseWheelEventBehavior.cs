/*
 * An attached behavior that stops an element from using mouse-wheel input itself. It re-raises the
 * input as a MouseWheel event on the element's logical parent instead.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace ZentaNor.Client.Presentation.Tools
{
    public sealed class BubbleMouseWheelEventBehavior : Behavior<UIElement>
    {
        public BubbleMouseWheelEventBehavior()
        {
            
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.PreviewMouseWheel += this.AssociatedObject_PreviewMouseWheel;
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.PreviewMouseWheel -= this.AssociatedObject_PreviewMouseWheel;

            base.OnDetaching();
        }

        private void AssociatedObject_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // An event already marked handled by an outer element is left alone.
            if (!e.Handled)
            {
                // Marking the tunneling PreviewMouseWheel handled also marks its paired bubbling
                // MouseWheel handled, so the element and its children do not scroll.
                e.Handled = true;

                var eArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = UIElement.MouseWheelEvent
                };

                // Parent is the logical parent. If it is null or not a UIElement, or the sender is
                // not a FrameworkElement, the wheel input is consumed and goes nowhere.
                var parent = (sender as FrameworkElement)?.Parent as UIElement;
                parent ?.RaiseEvent(eArg);
            }
        }
    }
}
