/*
 * Code-behind that does nothing beyond loading the markup in InitializeComponent.
 */
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Controls.ActivityCenter
{
    public partial class HomeTabControl : UserControl
    {
        public HomeTabControl()
        {
            InitializeComponent();
        }
    }
}
