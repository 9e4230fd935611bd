using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Views.OutlookPanels {
  /// <summary>
  /// Interaction logic for NavigationTreePanel.xaml
  /// </summary>
  public partial class NavigationTreePanel : UserControl {
    /// <summary>
    /// Loads the XAML layout; there is no further code-behind.
    /// </summary>
    public NavigationTreePanel()
    {
      InitializeComponent();
    }
  }
}
