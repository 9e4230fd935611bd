/*
 * Adds a WPF message box to the dialog factory that takes a nullable native parent handle and a
 * top-most flag.
 */
using System.Windows;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IExtensibilityDialogFactory : IDialogFactory
{
    MessageBoxResult ShowMessageBox(nint? parentWindowHandle,
        string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult = MessageBoxResult.None,
        bool isTopMost = false);
}
