using System.Windows;
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Views.MainWindow.UnclosableTabs
{
    /// <summary>
    /// Lets a list view's multi-selection follow a view model property.
    /// </summary>
    public static class ListViewSupport
    {
        public static readonly DependencyProperty IsMultiSelectProperty = DependencyProperty.RegisterAttached(
            "IsMultiSelect", typeof(bool), typeof(ListViewSupport), new PropertyMetadata(false, OnIsMultiSelectChanged));

        public static bool GetIsMultiSelect(DependencyObject element) => (bool)element.GetValue(IsMultiSelectProperty);

        public static void SetIsMultiSelect(DependencyObject element, bool value) => element.SetValue(IsMultiSelectProperty, value);

        private static void OnIsMultiSelectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListView listView)
            {
                listView.SelectionMode = (bool)e.NewValue ? SelectionMode.Extended : SelectionMode.Single;
            }
        }
    }
}
