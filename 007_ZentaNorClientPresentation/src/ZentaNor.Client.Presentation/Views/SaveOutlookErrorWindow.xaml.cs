/*
 * Error window whose cancel button calls Close without setting DialogResult, so ShowDialog returns
 * false.
 */
namespace ZentaNor.Client.Presentation.Views
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class SaveOutlookErrorWindow
    {
        public SaveOutlookErrorWindow()
        {
            this.InitializeComponent();
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
