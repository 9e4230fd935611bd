/*
 * Behavior that keeps a read-only attached flag, IsDropOver, on a UIElement. The flag is true from
 * DragEnter until DragLeave or Drop, so styles and triggers can react while something is dragged
 * over the element. Only this class holds the key that sets the flag; anyone can read it through
 * the public property or GetIsDropOver.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace ZentaNor.Client.Presentation.Tools
{
    //thi bahavior is required to workaround issue with tooltips in wpf: after drag&drop operation, tooltip is kept visible    
    public class TargetToDropUIElementBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// The flag defaults to false. The handlers that change it are subscribed in OnAttached and
        /// removed in OnDetaching.
        /// </summary>
        public static readonly DependencyPropertyKey IsDropOverPropertyKey = DependencyProperty.RegisterAttachedReadOnly("IsDropOver", typeof(bool),
            typeof(TargetToDropUIElementBehavior), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDropOverProperty = IsDropOverPropertyKey.DependencyProperty;

        private UIElement element;

        protected override void OnAttached()
        {
            base.OnAttached();
            element = AssociatedObject;

            if (element == null)
                return;

            element.DragEnter += OnUIElementDragEnter;
            element.DragLeave += OnUIElementDragLeave;
            element.Drop += OnUIElementDrop;
        }

        private void OnUIElementDragLeave(object sender, DragEventArgs e)
        {
            element.SetValue(IsDropOverPropertyKey, false);
        }

        private void OnUIElementDragEnter(object sender, DragEventArgs e)
        {
            element.SetValue(IsDropOverPropertyKey, true);
        }

        private void OnUIElementDrop(object sender, DragEventArgs e)
        {
            // Drop also resets the flag, so it does not stay true after a drag ends on this
            // element.
            element.SetValue(IsDropOverPropertyKey, false);
        }

        protected override void OnDetaching()
        {
            if (element != null)
            {
                element.DragEnter -= OnUIElementDragEnter;
                element.DragLeave -= OnUIElementDragLeave;
                element.Drop -= OnUIElementDrop;
            }

            base.OnDetaching();
        }

        [AttachedPropertyBrowsableForType(typeof(UIElement))]
        public static bool GetIsDropOver(UIElement target)
        {
            return (bool)target.GetValue(IsDropOverProperty);
        }
    }
}
