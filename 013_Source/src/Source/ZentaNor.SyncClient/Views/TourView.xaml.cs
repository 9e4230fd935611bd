/*
 * Code-behind for the tour window; it only loads its XAML.
 */
using System.Windows;

namespace ZentaNor.SyncClient.Views
{
    public partial class TourView : Window
    {
        public TourView()
        {
            InitializeComponent();
        }
    }
}
