/*
 * User control whose constructor just calls InitializeComponent to load its markup.
 */
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Controls.ActivityCenter
{
    public partial class RecentDocumentsTabControl : UserControl
    {
        public RecentDocumentsTabControl()
        {
            InitializeComponent();
        }
    }
}
