/*
 * Only loads the window's XAML; this code-behind defines no behaviour.
 */
namespace ZentaNor.Client.Presentation.Views
{
    using System.Windows;

    public partial class DocumentCloseConfirmationWindow
    {
        public DocumentCloseConfirmationWindow()
        {
            this.InitializeComponent();
        }
    }
}
