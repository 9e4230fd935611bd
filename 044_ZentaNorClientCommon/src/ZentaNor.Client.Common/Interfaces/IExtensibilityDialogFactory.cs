/*
 * Extends IDialogFactory with WPF dialog and message box calls that accept an optional parent
 * window handle; ShowDialog is limited to Window types and returns a nullable bool result.
 */
using System;
using System.Windows;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IExtensibilityDialogFactory : IDialogFactory
    {
        bool? ShowDialog<T>(IntPtr? parentWindowHandle, object viewModel, bool isSingleton = false)
                where T : Window;

        MessageBoxResult ShowMessageBox(IntPtr? parentWindowHandle, string messageBoxText, string caption, 
                                        MessageBoxButton button, MessageBoxImage icon,  MessageBoxResult defautResult = MessageBoxResult.None, bool isTopMost = false);
    }
}
