/*
 * Code-behind for the message box window; it only loads its XAML.
 */
using System.Windows;

namespace ZentaNor.SyncClient.Views
{
    public partial class NdSyncMessageBox : Window
    {
        /// <summary>
        /// Builds the window from its XAML markup through the generated loader.
        /// </summary>
        public NdSyncMessageBox()
        {
            InitializeComponent();
        }
    }
}
