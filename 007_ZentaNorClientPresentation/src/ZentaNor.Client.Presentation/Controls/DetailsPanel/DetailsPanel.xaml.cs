/*
 * Code-behind for a user control; construction only loads its XAML markup.
 */
using ReactiveUI;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Controls.DetailsPanel
{
  public partial class DetailsPanel : UserControl
  {
    public DetailsPanel()
    {
      InitializeComponent();
    }
  }
}
