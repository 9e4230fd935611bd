using System.Windows;

namespace ZentaNor.Client.Presentation.Views
{
  /// <summary>
  /// Interaction logic for MessageBoxWithReportWindow.xaml
  /// </summary>
  public partial class MessageBoxWithReportWindow
  { 
    /// <summary>
    /// Loads the XAML layout; there is no further code-behind.
    /// </summary>
    public MessageBoxWithReportWindow() { InitializeComponent(); }
  }
}
