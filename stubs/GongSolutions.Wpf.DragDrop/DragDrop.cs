// Stand-in for gong-wpf-dragdrop (GongSolutions.Wpf.DragDrop): the attached properties that the views set on their lists,
// the handler interfaces the view models implement, and the visual tree helper they call. The attached properties keep
// what is set on them; the mouse handling that starts a drag is not rebuilt.
using System;
using System.Windows;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDragInfo
    {
        object Data { get; set; }
        Point DragStartPosition { get; }
        UIElement VisualSource { get; }
    }

    public interface IDropInfo
    {
        object Data { get; }
        object TargetItem { get; }
        DragDropEffects Effects { get; set; }
    }

    public interface IDragSource
    {
        void StartDrag(IDragInfo dragInfo);

        bool CanStartDrag(IDragInfo dragInfo);

        void Dropped(IDropInfo dropInfo);

        void DragCancelled();

        bool TryCatchOccurredException(Exception exception);
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }

    public static class DragDrop
    {
        /// <summary>
        /// Registered without a change callback, so setting it hooks no mouse events and no drag
        /// ever starts; in the library the callback attaches the handlers that begin one.
        /// </summary>
        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false));

        /// <summary>
        /// Likewise there is no callback: AllowDrop is not set and no drag events are hooked, which
        /// the library does when this turns true.
        /// </summary>
        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false));

        public static readonly DependencyProperty DragHandlerProperty =
            DependencyProperty.RegisterAttached("DragHandler", typeof(IDragSource), typeof(DragDrop));

        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDrop));

        public static readonly DependencyProperty UseDefaultDragAdornerProperty =
            DependencyProperty.RegisterAttached("UseDefaultDragAdorner", typeof(bool), typeof(DragDrop), new PropertyMetadata(false));

        public static bool GetIsDragSource(UIElement target) => (bool)target.GetValue(IsDragSourceProperty);
        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);
        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);
        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);
        public static IDragSource GetDragHandler(UIElement target) => (IDragSource)target.GetValue(DragHandlerProperty);
        public static void SetDragHandler(UIElement target, IDragSource value) => target.SetValue(DragHandlerProperty, value);
        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);
        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);
        public static bool GetUseDefaultDragAdorner(UIElement target) => (bool)target.GetValue(UseDefaultDragAdornerProperty);
        public static void SetUseDefaultDragAdorner(UIElement target, bool value) => target.SetValue(UseDefaultDragAdornerProperty, value);
    }
}

namespace GongSolutions.Wpf.DragDrop.Utilities
{
    public static class VisualTreeExtensions
    {
        /// <summary>The nearest visual ancestor of the type given, or null.</summary>
        public static T GetVisualAncestor<T>(this DependencyObject d) where T : class
        {
            for (var item = d == null ? null : VisualTreeHelper.GetParent(d); item != null; item = VisualTreeHelper.GetParent(item))
            {
                if (item is T ancestor) return ancestor;
            }
            return null;
        }
    }
}
