/*
 * Constructor only loads the control's markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Controls.ActivityCenter
{
    public partial class CachedTabControl : UserControl
    {
        public CachedTabControl()
        {
            InitializeComponent();
        }
    }
}
