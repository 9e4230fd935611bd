/*
 * Extension method that asks the user to confirm with the given message in an OK/Cancel dialog. It
 * returns true only when OK is chosen, and Cancel is the default result.
 */
using System.Windows;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Properties;

namespace ZentaNor.Client.Presentation.Tools
{
	public static class DocumentCheckedOutConfirmationHelper
	{
		public static bool ShowDocumentCheckedOutConfirmationMessage(this IMessageProvider messageProvider, string confirmationMessage)
		{
			return messageProvider.ShowMessageBox(confirmationMessage, Resources.DialogTitle, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel) == MessageBoxResult.OK;
		}
	}
}
