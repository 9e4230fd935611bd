/*
 * Code-behind for a window that adds two input tweaks: Down opens a closed combo box, and a list
 * view is kept from losing its last selection.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for SaveAsAttachmentWindow.xaml
    /// </summary>
    public partial class SaveAsAttachmentWindow
    {
        #region Constructors and Destructors

        public SaveAsAttachmentWindow()
        {
            this.InitializeComponent();
        }

        #endregion
        #region Methods

        private void ComboBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Acts only on Down while the drop-down is closed. Marking the preview event handled
            // keeps the ComboBox from also treating Down as a selection change.
            if (((ComboBox)sender).IsDropDownOpen || e.Key != Key.Down)
            {
                return;
            }

            ((ComboBox)sender).IsDropDownOpen = true;
            e.Handled = true;
        }

        private void ListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When a change leaves nothing selected, the first removed item is reselected. For
            // example, Ctrl-clicking the only selected item restores it.
            if (sender is ListView listView && listView.SelectedItems.Count == 0 && e.RemovedItems.Count != 0)
            {
                var item = e.RemovedItems[0];
                listView.SelectedItem = item;
            }
        }
        #endregion
    }
}
