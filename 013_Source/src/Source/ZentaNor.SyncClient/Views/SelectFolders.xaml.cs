/*
 * Code-behind for the folder selection window; it only loads its XAML.
 */
using System.Windows;

namespace ZentaNor.SyncClient.Views
{
    public partial class SelectFolders : Window
    {
        public SelectFolders()
        {
            InitializeComponent();
        }
    }
}
