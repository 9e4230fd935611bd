/*
 * Loads the version details panel's XAML layout without any further logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Views
{
  public partial class VersionDetailsInfoPanel
  {
    public VersionDetailsInfoPanel() { InitializeComponent(); }
  }
}
