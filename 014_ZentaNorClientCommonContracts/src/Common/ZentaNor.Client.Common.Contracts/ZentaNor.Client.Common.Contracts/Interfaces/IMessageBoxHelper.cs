/*
 * Shows WPF message boxes, with the owner given as a WPF Window, a Windows Forms IWin32Window, or
 * a nullable native handle.
 */
using System.Windows;
using System.Windows.Forms;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IMessageBoxHelper
{
    /// <summary>
    /// Only this overload has useOwnerWindow. The caption defaults to empty and the button to OK.
    /// </summary>
    MessageBoxResult Show(Window owner, string messageBoxText, string caption = "",
        MessageBoxButton button = MessageBoxButton.OK,
        MessageBoxImage icon = MessageBoxImage.None, MessageBoxResult defautResult = MessageBoxResult.None,
        bool isTopMost = false, bool useOwnerWindow = false);

    /// <summary>
    /// This overload has no defaults for caption, button or image; only the default result is
    /// optional.
    /// </summary>
    MessageBoxResult Show(IWin32Window owner, string message, string caption, MessageBoxButton button,
        MessageBoxImage messageBoxImage, MessageBoxResult defautResult = MessageBoxResult.None);

    MessageBoxResult Show(nint? parentHandler, string messageBoxText, string caption = "",
        MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None,
        MessageBoxResult defautResult = MessageBoxResult.None,
        bool isTopMost = false);
}
