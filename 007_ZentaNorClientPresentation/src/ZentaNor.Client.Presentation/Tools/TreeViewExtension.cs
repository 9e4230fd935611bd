/*
 * Scrolls a TreeView's inner ScrollViewer, found by its template part name, the smallest distance
 * needed to bring a given element into the viewport with a small margin. Nothing happens if that
 * viewer is missing or does not contain the element.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Tools
{
    public static class TreeViewExtension
    {
        private const string SCROLL_VIEWER_NAME = "_tv_scrollviewer_";
        private const int ITEM_MARGING = 4;

        public static void ScrollToView(this TreeView treeView, FrameworkElement view)
        {
            if (!(treeView.Template.FindName(SCROLL_VIEWER_NAME, treeView) is ScrollViewer scrollViewer)
                || !scrollViewer.IsAncestorOf(view))
            {
                return;
            }

            var initialOffset = scrollViewer.VerticalOffset;
            // The element's bounds in viewer coordinates, with the rectangle moved up by
            // ITEM_MARGING.
            var viewPoint = view.TransformToAncestor(scrollViewer)
                                  .TransformBounds(new Rect(new Point(0, -ITEM_MARGING), view.RenderSize));

            // If the element starts above the viewport, scroll up so its shifted top meets the
            // viewport top.
            if (viewPoint.Top < 0)
            {
                scrollViewer.ScrollToVerticalOffset(viewPoint.Top + initialOffset);
                return;
            }

            if (scrollViewer.ViewportHeight > scrollViewer.ActualHeight)
            {
                // Refreshes layout so ViewportHeight is current before the bottom check.
                scrollViewer.UpdateLayout();
            }

            if (viewPoint.Bottom > scrollViewer.ViewportHeight)
            {
                // If the element ends below the viewport, scroll down by the overshoot plus margin
                // and padding. Example: bottom 320, viewport 300, offset 100, margin 4 and no
                // padding gives 320 + 100 + 4 - 300 = 124.
                scrollViewer.ScrollToVerticalOffset(viewPoint.Bottom + initialOffset + ITEM_MARGING +
                    scrollViewer.Padding.Bottom + scrollViewer.Padding.Top - scrollViewer.ViewportHeight);
            }
        }
    }
}
