/*
 * Lookup dialog code-behind that closes with a true dialog result when a list item is
 * double-clicked, and scrolls a list back to its first item whenever a binding updates its target.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
#pragma warning disable 1591

namespace ZentaNor.Client.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ZentaNorLookup.xaml
    /// </summary>
    public partial class ZentaNorLookup
    {
        public ZentaNorLookup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets the result for the ShowDialog caller, then closes.
        /// </summary>
        private void Close(bool dialogResult)
        {
            DialogResult = dialogResult;
            Close();
        }

        private void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Close(true);
        }

        private void ListBox_OnTargetUpdated(object sender, DataTransferEventArgs e)
        {
            // Skipped for an empty list, where Items[0] does not exist.
            if (sender is ListBox listBox && listBox.Items.Count > 0)
            {
                listBox.ScrollIntoView(listBox.Items[0]);
            }
        }
    }
}
