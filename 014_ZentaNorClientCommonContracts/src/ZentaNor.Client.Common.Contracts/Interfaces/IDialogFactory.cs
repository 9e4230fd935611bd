/*
 * Shows WPF windows as modal dialogs and shows message boxes, optionally under a native parent
 * handle or a Windows Forms owner.
 */
using System;
using System.Windows;
using System.Windows.Forms;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IDialogFactory
    {
        bool? ShowDialog<T>(object viewModel, bool isSingleton = false) where T : Window;

        bool? ShowDialog<T>(IntPtr? parentWindowHandle, object viewModel, bool isSingleton = false) where T : Window;

        /// <summary>
        /// The MessageBox types come from System.Windows; only IWin32Window comes from Windows
        /// Forms.
        /// </summary>
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defautResult = MessageBoxResult.None, bool isTopMost = false);

        MessageBoxResult ShowMessageBoxWithOwner(IWin32Window owner, string message, string caption, MessageBoxButton button, MessageBoxImage messageBoxImage, MessageBoxResult defautResult = MessageBoxResult.None);

        bool HasActiveDialog();
    }
}
