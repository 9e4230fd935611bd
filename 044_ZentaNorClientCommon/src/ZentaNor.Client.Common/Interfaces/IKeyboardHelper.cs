/*
 * Single-method contract for clearing keyboard focus.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IKeyboardHelper
    {
        void ClearFocus();
    }
}
