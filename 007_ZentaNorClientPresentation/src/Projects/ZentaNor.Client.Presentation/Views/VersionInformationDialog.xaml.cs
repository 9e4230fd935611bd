/*
 * Code-behind for a dialog that only loads its markup and adds no logic.
 */
using System.Windows;

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for VersionInformationDialog.xaml
    /// </summary>
    public partial class VersionInformationDialog : Window
    {
        public VersionInformationDialog()
        {
            this.InitializeComponent();
        }
    }
}
