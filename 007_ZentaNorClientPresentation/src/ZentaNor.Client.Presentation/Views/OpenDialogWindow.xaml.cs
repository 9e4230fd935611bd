/*
 * Code-behind for an open dialog window whose constructor only loads the markup, leaving all
 * behaviour to that markup.
 */
#pragma warning disable 1591

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for OpenDialogWindow.xaml
    /// </summary>
    public partial class OpenDialogWindow
    {
        #region Public Constructors

        public OpenDialogWindow()
        {
            InitializeComponent();
        }

        #endregion Public Constructors

    }
}
