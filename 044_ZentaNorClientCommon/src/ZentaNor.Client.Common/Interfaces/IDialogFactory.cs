/*
 * Contract for showing WPF windows and message boxes. ShowDialog's generic T must be a Window, and
 * its isSingleton flag defaults to false.
 */
using System.Windows;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IDialogFactory
    {
        bool? ShowDialog<T>(object viewModel, bool isSingleton = false) where T : Window;

        MessageBoxResult ShowMessageBox(
            string messageBoxText,
            string caption,
            MessageBoxButton button,
            MessageBoxImage icon,
            MessageBoxResult defautResult = MessageBoxResult.None,
            bool isTopMost = false);

        /// <summary>
        /// Lets callers ask whether any dialog is currently active before they open another.
        /// </summary>
        bool HasActiveDialog();
    }
}
