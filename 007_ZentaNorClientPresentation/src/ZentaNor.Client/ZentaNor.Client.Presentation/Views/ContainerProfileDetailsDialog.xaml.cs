/*
 * Code-behind for a WPF window whose constructor only loads its XAML-defined content through
 * InitializeComponent; it keeps no state of its own.
 */
using System.Windows;

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ContainerProfileDetailsDialog.xaml
    /// </summary>
    public partial class ContainerProfileDetailsDialog : Window
    {
        public ContainerProfileDetailsDialog()
        {
            InitializeComponent();
        }

        private void NameEditorIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
    }
}
