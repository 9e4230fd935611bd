/*
 * Wraps another drag source so that a drag can start only from an element with the name in
 * DragableElementName, or from a direct child of it. The drag work itself is passed on to
 * DefaultDraghandler. Once a drag is cancelled, dropped or throws, the cursor override is cleared.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace ZentaNor.Client.Presentation.Tools
{
    public class EditAttachmentsDragHandler : GongSolutions.Wpf.DragDrop.IDragSource
    {
        public GongSolutions.Wpf.DragDrop.IDragSource DefaultDraghandler { get; set; }
        public string DragableElementName { get; set; }
        /// <summary>
        /// Checks the element's own name, then only its immediate visual parent. Deeper ancestors
        /// are not checked: a TextBlock directly inside a Border with the wanted name passes, but
        /// the same TextBlock inside a Grid inside that Border does not. A null element gives
        /// false.
        /// </summary>
        private bool IsDraggableElement(FrameworkElement draggableElement)
        {
            if (draggableElement == null)
                return false;

            if (draggableElement.Name == DragableElementName)
                return true;

            var visualParent = VisualTreeHelper.GetParent(draggableElement) as FrameworkElement;
            if (visualParent != null && visualParent.Name == DragableElementName)
                return true;

            return false;
        }

        public bool CanStartDrag(GongSolutions.Wpf.DragDrop.IDragInfo dragInfo)
        {
            // The hit test runs at the point where the drag started. A hit visual that is not a
            // FrameworkElement becomes null through the cast, and IsDraggableElement then refuses
            // the drag.
            var draggableElement = VisualTreeHelper.HitTest(dragInfo.VisualSource, dragInfo.DragStartPosition).VisualHit as FrameworkElement;
            var canStartDrag = IsDraggableElement(draggableElement);
            return canStartDrag;
        }

        public void DragCancelled()
        {
            DefaultDraghandler.DragCancelled();
            // Setting OverrideCursor to null returns the cursor choice to the elements under the
            // mouse.
            Mouse.OverrideCursor = null;
        }

        public void Dropped(GongSolutions.Wpf.DragDrop.IDropInfo dropInfo)
        {
            DefaultDraghandler.Dropped(dropInfo);
            Mouse.OverrideCursor = null;
        }

        public void StartDrag(GongSolutions.Wpf.DragDrop.IDragInfo dragInfo)
        {
            if (DefaultDraghandler != null)
                DefaultDraghandler.StartDrag(dragInfo);
        }

        public bool TryCatchOccurredException(System.Exception exception)
        {
            Mouse.OverrideCursor = null;
            return DefaultDraghandler.TryCatchOccurredException(exception);
        }
    }
}
