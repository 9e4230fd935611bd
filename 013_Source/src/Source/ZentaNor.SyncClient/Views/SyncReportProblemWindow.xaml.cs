/*
 * Code-behind for the problem report window; it only loads its XAML.
 */
using System.Windows;

namespace ZentaNor.SyncClient.Views
{
    public partial class SyncReportProblemWindow : Window
    {
        public SyncReportProblemWindow()
        {
            InitializeComponent();
        }
    }
}
