using System.Windows;

namespace ZentaNor.Client.Presentation.Views;

/// <summary>
/// Interaction logic for DocumentProfileWarningDialog.xaml
/// </summary>
public partial class DocumentProfileWarningDialog : Window
{
    /// <summary>
    /// InitializeComponent builds the visual tree defined in the paired XAML.
    /// </summary>
    public DocumentProfileWarningDialog()
    {
        this.InitializeComponent();
    }
}
