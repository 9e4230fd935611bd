/*
 * Keeps keyboard focus on one of the dialog's buttons when the user clicks window space that
 * cannot take focus.
 */
namespace ZentaNor.Client.Presentation.Views
{
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for SaveOutlookMessagesWindow.xaml
    /// </summary>
    public partial class SaveOutlookMessagesWindow
    {
        public SaveOutlookMessagesWindow()
        {
            this.InitializeComponent();
        }

        private void WindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Runs when the sender cannot take focus or is the window itself. Save gets focus if
            // it is enabled, otherwise Cancel, because a disabled button cannot take focus.
            if (!((System.Windows.FrameworkElement)sender).Focusable || (sender is SaveOutlookMessagesWindow))
            {
                if (this.SaveButton.IsEnabled)
                {
                    this.SaveButton.Focus();
                }
                else
                {
                    this.CancelButton.Focus();
                }
            }
        }
    }
}
