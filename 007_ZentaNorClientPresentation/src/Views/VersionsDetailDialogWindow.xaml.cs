/*
 * Loads the versions detail dialog window's XAML layout; this code-behind adds nothing beyond
 * initialising its components.
 */
using ZentaNor.Client.Presentation.ViewModels;
using System.Windows;

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for VersionsDetailDialogWindow.xaml
    /// </summary>
    public partial class VersionsDetailDialogWindow : Window
    {
        public VersionsDetailDialogWindow()
        {
            InitializeComponent();
        }
    }
}
