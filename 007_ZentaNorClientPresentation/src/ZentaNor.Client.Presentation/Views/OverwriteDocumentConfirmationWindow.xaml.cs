/*
 * Confirmation window code-behind whose constructor only loads the markup.
 */
#pragma warning disable 1591

namespace ZentaNor.Client.Presentation.Views
{
    public partial class OverwriteDocumentConfirmationWindow
    {
        public OverwriteDocumentConfirmationWindow()
        {
            InitializeComponent();
        }
    }
}
