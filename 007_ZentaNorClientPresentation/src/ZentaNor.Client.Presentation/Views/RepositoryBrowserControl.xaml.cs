/*
 * Code-behind for a repository browser control whose constructor only loads the markup; no other
 * logic lives here.
 */
#pragma warning disable 1591

using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for RepositoryBrowserControl.xaml
    /// </summary>
    public partial class RepositoryBrowserControl
    {
        #region Public Constructors

        public RepositoryBrowserControl()
        {
            InitializeComponent();
        }

        #endregion Public Constructors
    }
}
