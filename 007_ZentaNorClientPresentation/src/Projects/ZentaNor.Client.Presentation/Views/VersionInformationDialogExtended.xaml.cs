/*
 * Code-behind for a dialog that selects all text in its name editor whenever that editor becomes
 * visible.
 */
using System.Windows;

namespace ZentaNor.Client.Presentation.Views
{
    public partial class VersionInformationDialogExtended
    {
        public VersionInformationDialogExtended()
        {
            this.InitializeComponent();
        }

        private void NameEditorIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when the editor becomes visible; a sender of another type is skipped.
            if ((bool)e.NewValue)
            {
                (sender as Controls.TripleClickTextBox)?.SelectAll();
            }
        }
    }
}
