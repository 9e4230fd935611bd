/*
 * Declares a single method that clears keyboard focus.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IKeyboardHelper
{
    void ClearFocus();
}
