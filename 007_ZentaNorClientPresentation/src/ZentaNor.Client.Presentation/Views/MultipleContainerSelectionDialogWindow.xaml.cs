/*
 * Code-behind for a selection dialog window that only loads its XAML-defined content when
 * constructed.
 */
using System.Windows;

namespace ZentaNor.Client.Presentation.Views;

/// <summary>
/// Interaction logic for MultipleContainerSelectionDialogWindow.xaml
/// </summary>
public partial class MultipleContainerSelectionDialogWindow : Window
{
    public MultipleContainerSelectionDialogWindow()
    {
        this.InitializeComponent();
    }
}
