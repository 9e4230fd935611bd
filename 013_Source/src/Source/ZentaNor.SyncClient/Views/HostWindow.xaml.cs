/*
 * Code-behind for the host window; it only loads its XAML.
 */
using System.Windows;

namespace ZentaNor.SyncClient.Views
{
    public partial class HostWindow : Window
    {
        public HostWindow()
        {
            InitializeComponent();
        }
    }
}
