using System.Windows;

namespace ZentaNor.Client.Presentation.Views.ImageConversion
{
  /// <summary>
  /// Interaction logic for ColorPickerDialog.xaml
  /// </summary>
  public partial class ColorPickerDialog
  {
    /// <summary>
    /// Loads the XAML layout; there is no further code-behind.
    /// </summary>
    public ColorPickerDialog() { InitializeComponent(); }
  }
}
