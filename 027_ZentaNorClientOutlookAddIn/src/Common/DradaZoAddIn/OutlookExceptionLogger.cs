/*
 * Logs exceptions for the Outlook add-in. A COMException whose HResult equals CouldNotOpenItemCode
 * is logged here and shown as a plain error box through MessageProvider. Any other exception goes
 * to the base logger. If handling itself throws, a WPF MessageBox shows both the handler's error
 * and the original exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.OutlookAddIn
{
    internal class OutlookExceptionLogger : ExceptionLogger
    {
        private const int CouldNotOpenItemCode = -2147352567;

        public OutlookExceptionLogger(
            IMessageProvider messageProvider,
            IEventStream globalEvents,
            IEnvironmentHelper environmentHelper)
            : base(messageProvider, globalEvents, environmentHelper)
        {
            
        }

        public override void Handle(Exception e)
        {
            try
            {
                // Both the type and the HResult must match. A COMException with any other HResult
                // goes to base.Handle like any other exception.
                if (e is COMException && e.HResult == CouldNotOpenItemCode)
                {
                    Log(e);
                    // The user sees only e.Message; the full details go to the log on the line
                    // above.
                    MessageProvider.ShowMessageBox(
                        e.Message,
                        Resources.ErrorCaption,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand,
                        MessageBoxResult.None);
                }
                else
                {
                    base.Handle(e);
                }
            }
            catch (Exception ex)
            {
                // This calls MessageBox directly instead of MessageProvider, so something still
                // appears if the provider or the base handler is what threw. Concatenating e calls
                // its ToString, which adds the type and stack trace.
                MessageBox.Show(ex.Message + Environment.NewLine + e, Common.Properties.Resources.ErrorMessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
