/*
 * Dialog listing document versions. Once loaded, it moves keyboard focus to the next focusable
 * element, and it changes Ctrl+click so it can only add items to the selection.
 */
namespace ZentaNor.Client.Presentation.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class MultipleSelectedDocumentsVersionsDialog
    {
        public MultipleSelectedDocumentsVersionsDialog()
        {
            this.InitializeComponent();
            this.Loaded += (s,e)=>this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        private void ListViewItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Marking the event handled stops the list's default Ctrl+click toggle, so a
                // selected item stays selected.
                e.Handled = true;
                var item = (ListViewItem)sender;
                if (!item.IsSelected)
                {
                    item.IsSelected = true;
                    item.Focus();
                }
            }
        }
    }
}
