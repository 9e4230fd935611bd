using System.Windows.Controls;
using System.Windows.Input;

namespace ZentaNor.Client.Presentation.Controls
{
    /// <summary>
    /// A text box whose whole text is selected by a triple click.
    /// </summary>
    public class TripleClickTextBox : TextBox
    {
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            if (e.ClickCount == 3)
            {
                SelectAll();
                e.Handled = true;
            }
        }
    }
}
