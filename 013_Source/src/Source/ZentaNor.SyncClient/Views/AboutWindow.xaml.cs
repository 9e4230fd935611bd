/*
 * Code-behind for the about window; it only loads its XAML.
 */
using System.Windows;

namespace ZentaNor.SyncClient.Views
{
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }
    }
}
