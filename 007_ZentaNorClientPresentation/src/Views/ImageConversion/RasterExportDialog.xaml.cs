/*
 * Loads the raster export dialog's XAML layout; this code-behind holds no logic of its own.
 */
using System.Windows.Controls;
using ZentaNor.Client.Presentation.ViewModels.ImageConversion;

namespace ZentaNor.Client.Presentation.Views.ImageConversion
{
  /// <summary>
  /// Interaction logic for RasterExportDialog.xaml
  /// </summary>
  public partial class RasterExportDialog
  {
    public RasterExportDialog() { InitializeComponent(); }
  }
}
