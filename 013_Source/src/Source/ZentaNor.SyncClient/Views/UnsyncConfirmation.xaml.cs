/*
 * Code-behind for the unsync confirmation window; it only loads its XAML.
 */
using System.Windows;

namespace ZentaNor.SyncClient.Views
{
    public partial class UnsyncConfirmation : Window
    {
        public UnsyncConfirmation()
        {
            InitializeComponent();
        }
    }
}
