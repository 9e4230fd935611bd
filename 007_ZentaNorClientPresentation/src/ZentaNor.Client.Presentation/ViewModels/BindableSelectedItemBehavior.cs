/*
 * Lets a TreeView's selected item take part in two-way binding. When the tree's selection changes,
 * the handler copies the new item into the SelectedItem dependency property. When the bound value
 * is set from outside, the change callback marks that ItemViewModel as selected so the tree can
 * reflect it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using ItemViewModel = ZentaNor.Client.Presentation.ViewModels.ItemContent.Navigation.ItemViewModel;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class BindableSelectedItemBehavior : Behavior<TreeView>
    {
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(BindableSelectedItemBehavior),
                        new UIPropertyMetadata(null, OnSelectedItemChanged));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Only ItemViewModel values are pushed back to the tree. Null or other types leave the
            // tree unchanged, so clearing the binding does not deselect anything.
            var model = e.NewValue as ItemViewModel;
            if (model != null)
            {
                model.IsSelected = true;
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (this.AssociatedObject != null)
            {
                this.AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
            }
        }

        private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SelectedItem = e.NewValue;
        }
    }
}
