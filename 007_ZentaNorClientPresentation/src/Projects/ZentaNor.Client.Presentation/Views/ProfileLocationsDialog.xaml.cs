/*
 * Code-behind for a dialog that just loads its markup, with no logic of its own.
 */
using System.Windows;

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProfileLocationsDialog.xaml
    /// </summary>
    public partial class ProfileLocationsDialog : Window
    {
        public ProfileLocationsDialog()
        {
            this.InitializeComponent();
        }
    }
}
