using System.Windows;

namespace ZentaNor.Client.Presentation.Views;

/// <summary>
/// Interaction logic for LockDocumentDialog.xaml
/// </summary>
public partial class LockDocumentDialog : Window
{
    /// <summary>
    /// InitializeComponent loads the XAML; controls are unavailable before it runs.
    /// </summary>
    public LockDocumentDialog()
    {
        this.InitializeComponent();
    }
}
