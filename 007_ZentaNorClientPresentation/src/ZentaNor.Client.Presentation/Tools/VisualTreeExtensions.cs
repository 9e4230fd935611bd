using System.Windows;
using System.Windows.Media;

namespace ZentaNor.Client.Presentation.Tools
{
    public static class VisualTreeExtensions
    {
        /// <summary>Gets the nearest ancestor of the element of the given type in the visual tree (null if there is none).</summary>
        public static T GetVisualParent<T>(this DependencyObject element) where T : DependencyObject
        {
            var parent = element == null ? null : VisualTreeHelper.GetParent(element);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as T;
        }
    }
}
