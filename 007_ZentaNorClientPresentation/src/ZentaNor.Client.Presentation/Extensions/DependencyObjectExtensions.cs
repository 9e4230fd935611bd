/*
 * Searches the visual tree below a given element depth first, visiting each child and then its
 * whole subtree before the next sibling. The starting element itself is never tested. The two
 * single-result searches stop at the first match in that order and return null when nothing
 * matches, while the list search walks the entire tree.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ZentaNor.Client.Presentation.Extensions
{
    public static class DependencyObjectExtensions
    {
        public static T FindChildByName<T>(this DependencyObject depObj, string childName) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(depObj, i);

                // Only a FrameworkElement carries a Name, so a match must be both of type T and a
                // FrameworkElement; otherwise the child's subtree is searched.
                T dependencyObject = child is T && child is FrameworkElement fe && fe.Name == childName
                        ? (T)child
                        : FindChildByName<T>(child, childName);
                if (dependencyObject != null)
                {
                    return dependencyObject;
                }
            }

            return null;
        }

        public static T FindChildByType<T>(this DependencyObject depObj) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(depObj, i);

                T dependencyObject = child is T ? (T)child : FindChildByType<T>(child);
                if (dependencyObject != null)
                {
                    return dependencyObject;
                }
            }

            return null;
        }

        public static IList<T> FindChildrenByType<T>(this DependencyObject depObj) where T : DependencyObject
        {
            List<T> results = new List<T>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(depObj, i);

                if (child is T)
                {
                    // A match is still descended into below, so a T nested inside another T
                    // appears after its ancestor in the list.
                    results.Add(child as T);
                }

                results.AddRange(FindChildrenByType<T>(child));
            }

            return results;
        }
    }
}
