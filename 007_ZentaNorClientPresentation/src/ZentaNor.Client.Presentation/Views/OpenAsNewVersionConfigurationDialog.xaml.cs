using System.Windows;

namespace ZentaNor.Client.Presentation.Views;

/// <summary>
/// Interaction logic for OpenAsNewVersionConfigurationDialog.xaml
/// </summary>
public partial class OpenAsNewVersionConfigurationDialog : Window
{
    /// <summary>
    /// InitializeComponent builds the window from its XAML before any use.
    /// </summary>
    public OpenAsNewVersionConfigurationDialog()
    {
        this.InitializeComponent();
    }
}
