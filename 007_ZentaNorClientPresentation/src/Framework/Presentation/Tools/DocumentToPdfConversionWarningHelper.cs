/*
 * Extension method on IMessageProvider that shows a fixed warning about converting documents to
 * PDF. It uses an OK button and an exclamation icon, and the dialog result is not used.
 */
using System.Windows;
using ZentaNor.Client.Common.Contracts.Interfaces;
using CommonResources = ZentaNor.Client.Common.Contracts.Properties.Resources;
using Resources = ZentaNor.Client.Presentation.Properties.Resources;

namespace ZentaNor.Client.Presentation.Tools
{
    public static class DocumentToPdfConversionWarningHelper
    {        
        public static void ShowDocumentsToPdfConversionWarning(this IMessageProvider messageProvider)
        {
            messageProvider.ShowMessageBox(Resources.DocumentsConvetToPdfWarningMessage, CommonResources.DialogTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
        }
    }
}
