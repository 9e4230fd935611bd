/*
 * Loads the document list panel's XAML layout; this code-behind adds no behaviour of its own.
 */
using System.Windows.Controls;

namespace ZentaNor.Client.Presentation.Views.OutlookPanels
{
    /// <summary>
    /// Interaction logic for DocumentListPanel.xaml
    /// </summary>
    public partial class DocumentListPanel : UserControl
    {
        public DocumentListPanel()
        {
            InitializeComponent();
        }
    }
}
