/*
 * Code-behind for the update window; it only loads its XAML.
 */
using System.Windows;

namespace ZentaNor.SyncClient.Views
{
    public partial class AutoUpdateView : Window
    {
        public AutoUpdateView()
        {
            InitializeComponent();
        }
    }
}
