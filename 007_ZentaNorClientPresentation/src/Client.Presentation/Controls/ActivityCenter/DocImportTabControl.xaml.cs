/*
 * User control whose code-behind only loads its markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Controls.ActivityCenter
{
    public partial class DocImportTabControl : UserControl
    {
        public DocImportTabControl()
        {
            InitializeComponent();
        }
    }
}
