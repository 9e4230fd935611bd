/*
 * WPF behavior that, when attached to a TextBox, moves the caret to the end of the text each time
 * the box gets focus. Elements that are not a TextBox are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace ZentaNor.Client.Presentation.ControlsBehavior
{
    public class PutCursorAtEndTextBoxBehavior : Behavior<UIElement>
    {
        private TextBox _textBox;

        protected override void OnAttached()
        {
            base.OnAttached();

            _textBox = AssociatedObject as TextBox;

            if (_textBox == null)
            {
                return;
            }

            _textBox.GotFocus += TextBoxGotFocus;
        }

        protected override void OnDetaching()
        {
            // When the element was not a TextBox, no focus handler was subscribed, so there is
            // nothing to unhook.
            if (_textBox == null)
            {
                return;
            }

            _textBox.GotFocus -= TextBoxGotFocus;

            base.OnDetaching();
        }

        private void TextBoxGotFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            // Setting CaretIndex to the text length, for example 5 for "hello", places the caret
            // after the last character.
            _textBox.CaretIndex = _textBox.Text.Length;
        }
    }
}
