/*
 * Code-behind for a user control that only loads its markup.
 */
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Views
{
    public partial class VersionDataPanel : UserControl
    {
        public VersionDataPanel()
        {
            this.InitializeComponent();
        }
    }
}
