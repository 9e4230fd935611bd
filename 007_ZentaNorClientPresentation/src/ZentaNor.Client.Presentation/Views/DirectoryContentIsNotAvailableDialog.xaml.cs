/*
 * Code-behind for a dialog window that only loads its XAML-defined content when constructed.
 */
using System.Windows;

namespace ZentaNor.Client.Presentation.Views;

/// <summary>
/// Interaction logic for DirectoryContentIsNotAvailableDialog.xaml
/// </summary>
public partial class DirectoryContentIsNotAvailableDialog : Window
{
    public DirectoryContentIsNotAvailableDialog()
    {
        this.InitializeComponent();
    }
}
