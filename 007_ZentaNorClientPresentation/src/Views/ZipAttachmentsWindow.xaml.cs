/*
 * Loads the zip attachments window and, once it is loaded, selects all of the folder name field's
 * content so that typing replaces it.
 */
using System.Windows;

namespace ZentaNor.Client.Presentation.Views
{
  /// <summary>
  /// Interaction logic for ZipAttachmentsWindow.xaml
  /// </summary>
  public partial class ZipAttachmentsWindow
  {
    public ZipAttachmentsWindow() { InitializeComponent(); }

    private void ZipAttachmentsWindowLoaded(object sender, RoutedEventArgs e) { ZipFolderName.SelectAll(); }
  }
}
