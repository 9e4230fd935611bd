/*
 * Clears WPF keyboard focus through an injectable interface, so callers need not use the static
 * Keyboard class.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using System.Windows.Input;

namespace ZentaNor.Client.Common.Infrastructure
{
    public class KeyboardHelper : IKeyboardHelper
    {
        public void ClearFocus()
        {
            Keyboard.ClearFocus();
        }
    }
}
