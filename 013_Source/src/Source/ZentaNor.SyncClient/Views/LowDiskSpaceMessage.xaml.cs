/*
 * Code-behind for the low disk space message; it only loads its XAML.
 */
using System.Windows;

namespace ZentaNor.SyncClient.Views
{
    public partial class LowDiskSpaceMessage : Window
    {
        public LowDiskSpaceMessage()
        {
            InitializeComponent();
        }
    }
}
