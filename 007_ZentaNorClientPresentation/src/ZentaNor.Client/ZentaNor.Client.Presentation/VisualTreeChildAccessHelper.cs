/*
 * Finds the first visual descendant of type T by depth-first search: each child is tested, then
 * its subtree, before the next sibling. A null start or no match returns null.
 */
using System.Windows;
using System.Windows.Media;

namespace ZentaNor.Client.Presentation
{
    public static class VisualTreeChildAccessHelper
    {
        public static T GetChildOfType<T>(this DependencyObject depObj) where T : DependencyObject
        {
            if (depObj == null) return default(T);

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null) return result;
            }
            return null;
        }
    }
}
