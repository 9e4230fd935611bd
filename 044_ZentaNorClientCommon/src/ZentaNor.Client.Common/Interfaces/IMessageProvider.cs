/*
 * Contract for user-facing messages: information, errors built from an exception, text or
 * NotifyStatusModel, confirmations and general message boxes. The isTopMost and
 * showOnlyIfActiveDialog flags default to false wherever they appear.
 */
using System.Windows;
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IMessageProvider
    {
        void ShowInformation(string text, bool isTopMost = false);

        void ShowError(System.Exception e);

        void ShowError(string text, bool showOnlyIfActiveDialog = false, bool isTopMost = false);

        void ShowError(NotifyStatusModel model);

        [System.Obsolete("Should be removed. It is not used anymore")]
        void ShowErrorWithReportLink(string message, bool showOnlyIfActiveDialog = false);

        /// <summary>
        /// Unlike ShowMessageBox, the answer is reduced to a bool, with a MessageBoxResult passed
        /// in as the default.
        /// </summary>
        bool ShowConfirmation(string text, string title, MessageBoxResult defaultMessageBoxResult);

        MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton button, MessageBoxImage messageBoxImage, MessageBoxResult defautResult = MessageBoxResult.None);

    }
}
