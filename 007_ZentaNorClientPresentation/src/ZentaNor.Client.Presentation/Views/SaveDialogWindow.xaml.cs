/*
 * Save dialog code-behind with two handlers wired from markup: Down opens a closed combo box
 * drop-down, and the name text box is trimmed when it loses focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
#pragma warning disable 1591

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for SaveDialogWindow.xaml
    /// </summary>
    public partial class SaveDialogWindow
    {
        private const int TRIPLE_CLICK_COUNT = 3;

        #region Public Constructors

        public SaveDialogWindow()
        {
            InitializeComponent();
        }
        #endregion Public Constructors


        #region Private Methods

        private void ComboBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            var combo = (ComboBox)sender;
            // Only a closed drop-down is opened; when it is already open, Down passes through to
            // move the selection.
            if (!combo.IsDropDownOpen && e.Key == Key.Down)
            {
                combo.IsDropDownOpen = true;
                e.Handled = true;
            }
        }

        private void NameTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            // For example, "  report " becomes "report"; a null Text stays null.
            if (sender is TextBox box) box.Text = box.Text?.Trim();
        }

        #endregion Private Methods
    }
}
