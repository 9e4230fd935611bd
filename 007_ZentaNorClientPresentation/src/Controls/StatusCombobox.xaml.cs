/*
 * Code-behind for a combo-box user control that exposes items, display path, text and selection as
 * dependency properties and adds its own behaviour to the inner Combo. Loaded handlers capture
 * template parts into fields, and the mouse handlers then recolour the captured chrome between
 * caption and window brushes. Key and click handlers open or toggle the drop-down, and the
 * selection handler turns a choice of NoneItem into no selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Windows.Themes;

namespace ZentaNor.Client.Presentation.Controls
{
    /// <summary>
    /// Interaction logic for StatusCombobox.xaml
    /// </summary>
    public partial class StatusCombobox : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Set by Chrome_Loaded; every mouse handler recolours it and assumes that handler has
        /// already run.
        /// </summary>
        private ButtonChrome chromeButton;
        /// <summary>
        /// Set by ToggleButton_Loaded from the sender.
        /// </summary>
        private System.Windows.Controls.Primitives.ToggleButton toggleButton;

        public StatusCombobox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Typed as object so any collection can be bound; it has no default, so it starts null.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(object), typeof(StatusCombobox));

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty DisplayMemberPathProperty =
            DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(StatusCombobox), new PropertyMetadata(string.Empty));

        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(StatusCombobox), new PropertyMetadata(string.Empty));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(StatusCombobox));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// Defaults to -1, the ComboBox value for no selected item.
        /// </summary>
        public static readonly DependencyProperty SelectedItemIndexProperty =
            DependencyProperty.Register("SelectedItemIndex", typeof(int), typeof(StatusCombobox), new PropertyMetadata(-1));

        public int SelectedItemIndex
        {
            get { return (int)GetValue(SelectedItemIndexProperty); }
            set { SetValue(SelectedItemIndexProperty, value); }
        }

        private void ComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var control = (System.Windows.Controls.ComboBox)sender;

            // Down on a closed list opens it instead of moving to the next item, and marking the
            // preview event handled keeps the ComboBox from also acting on the key.
            if (!control.IsDropDownOpen && e.Key == Key.Down)
            {
                control.IsDropDownOpen = true;
                e.Handled = true;
            }
        }

        private void StabBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the block flips the drop-down, so a second click closes what the first
            // opened.
            Combo.IsDropDownOpen = !Combo.IsDropDownOpen;
        }

        private void ToggleButton_Loaded(object sender, RoutedEventArgs e)
        {
            toggleButton = sender as System.Windows.Controls.Primitives.ToggleButton;
        }

        private void StabBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            // Same hover highlight as Combo_MouseEnter and the press handler.
            chromeButton.Background = SystemColors.GradientActiveCaptionBrush;
            chromeButton.BorderBrush = SystemColors.ActiveCaptionBrush;
        }

        private void Chrome_Loaded(object sender, RoutedEventArgs e)
        {
            chromeButton = sender as ButtonChrome;
            // The chrome is taken from the sender here, so this must run before any mouse handler
            // touches chromeButton.
            chromeButton.RoundCorners = true;
        }

        private void Combo_MouseEnter(object sender, MouseEventArgs e)
        {
            chromeButton.Background = SystemColors.GradientActiveCaptionBrush;
            chromeButton.BorderBrush = SystemColors.ActiveCaptionBrush;
        }

        private void Combo_MouseLeave(object sender, MouseEventArgs e)
        {
            // Both brushes return to the window colour, so the border blends into the background
            // until the next hover.
            chromeButton.Background = SystemColors.WindowBrush;
            chromeButton.BorderBrush = SystemColors.WindowBrush;
        }

        private void Combo_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            chromeButton.Background = SystemColors.GradientActiveCaptionBrush;
            chromeButton.BorderBrush = SystemColors.ActiveCaptionBrush;
        }

        private void Combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Picking NoneItem clears the selection; the reset raises SelectionChanged again with
            // a null item, which fails the type test, so it does not recurse.
            if (Combo.SelectedItem is ComboBoxItem && Combo.SelectedItem == NoneItem)
            {
                Combo.SelectedIndex = -1;
            }
        }
    }
}
