/*
 * Shows messages to the user: information, errors, confirmations and raw message boxes. The error
 * overloads accept an exception, text, or a NotifyStatusModel.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IMessageProvider
{
    void ShowInformation(string text, bool isTopMost = false);

    void ShowError(Exception e);

    /// <summary>
    /// showOnlyIfActiveDialog and isTopMost both default to false.
    /// </summary>
    void ShowError(string text, bool showOnlyIfActiveDialog = false, bool isTopMost = false);

    void ShowError(NotifyStatusModel model);

    /// <summary>
    /// The same model-based overload, with a nullable native parent handle.
    /// </summary>
    void ShowError(NotifyStatusModel model, nint? parentWindowHandle);

    [Obsolete("Should be removed. It is not used anymore")]
    void ShowErrorWithReportLink(string message, bool showOnlyIfActiveDialog = false);

    /// <summary>
    /// Returns a bool instead of a MessageBoxResult; the MessageBoxResult argument sets the default
    /// choice.
    /// </summary>
    bool ShowConfirmation(string text, string title, MessageBoxResult defaultMessageBoxResult,
        bool isTopMost = false);

    MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton button,
        MessageBoxImage messageBoxImage, MessageBoxResult defautResult = MessageBoxResult.None);

    /// <summary>
    /// Same as ShowMessageBox, but with an IWin32Window owner.
    /// </summary>
    MessageBoxResult ShowMessageBoxWithOwner(IWin32Window owner, string message, string caption, MessageBoxButton button,
        MessageBoxImage messageBoxImage, MessageBoxResult defautResult = MessageBoxResult.None);
}
