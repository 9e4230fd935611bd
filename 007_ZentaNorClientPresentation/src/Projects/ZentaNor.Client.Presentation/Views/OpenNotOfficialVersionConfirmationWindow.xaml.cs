/*
 * Code-behind for a confirmation window that only loads its markup; all content and behavior are
 * defined there.
 */
using System.Windows;

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for OpenNotOfficialVersionConfirmationWindow.xaml
    /// </summary>
    public partial class OpenNotOfficialVersionConfirmationWindow : Window
    {
        public OpenNotOfficialVersionConfirmationWindow()
        {
            InitializeComponent();
        }
    }
}
