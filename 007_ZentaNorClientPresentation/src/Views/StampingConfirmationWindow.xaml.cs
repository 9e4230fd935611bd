/*
 * Loads the stamping confirmation window's XAML layout; this code-behind does nothing beyond
 * initialising its components.
 */
using System.Windows;
using ZentaNor.Client.Presentation.Controls;
using ZentaNor.Client.Presentation.ViewModels;

namespace ZentaNor.Client.Presentation.Views
{
  /// <summary>
  /// Interaction logic for StampingConfirmationWindow.xaml
  /// </summary>
  public partial class StampingConfirmationWindow
  {

    public StampingConfirmationWindow() { InitializeComponent(); }

  }
}
