using System.Windows;

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for SendAndFileWindow.xaml
    /// </summary>
    public partial class SendAndFileWindow : Window
    {
        public SendAndFileWindow()
        {
            // Only loads the window's markup; no behaviour is defined in code.
            this.InitializeComponent();
        }
    }
}
