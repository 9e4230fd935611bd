using System.Windows;

namespace ZentaNor.Client.Presentation.Views;

/// <summary>
/// Interaction logic for ModifyAccessDialog.xaml
/// </summary>
public partial class ModifyAccessDialog : Window
{
    /// <summary>
    /// InitializeComponent creates the controls declared in the paired XAML.
    /// </summary>
    public ModifyAccessDialog()
    {
        InitializeComponent();
    }
}
