#region using

using System;
using System.Windows;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Infrastructure;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Client.Presentation.Properties;
using Resources = ZentaNor.Client.BusinessLogic.Properties.Resources;

#endregion

namespace ZentaNor.Client.Extensibility
{
    /// <summary>
    /// Represents a proxy for the document deleted shell dialog which shows when unable to open a document that was recently deleted.
    /// </summary>
    public class DocumentDeletedShellDialogProxy : Common.Contracts.AutorizationContextBase, IDocumentDeletedShellDialogProxy
    {
        private readonly AsyncEventHelper asyncEventHelper;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IExtensibilityDialogFactory dialogFactory;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        /// <summary>
        /// Null before the first Show call.
        /// </summary>
        private IDocumentDeletedShellDialogResult documentDeletedShellDialogResult;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentDeletedShellDialogProxy"/> class.
        /// </summary>
        /// <param name="taskFactoryHelper">The task factory helper.</param>
        /// <param name="asyncEventHelper">The AsyncEventHelper instance</param>
        /// <param name="exceptionLogger">The exception logger.</param>
        /// <param name="dialogFactory">The dialog factory.</param>
        /// <param name="offlineModeManager">The is offline mode.</param>
        public DocumentDeletedShellDialogProxy(ITaskFactoryHelper taskFactoryHelper, AsyncEventHelper asyncEventHelper,
                                               IExceptionLogger exceptionLogger, IExtensibilityDialogFactory dialogFactory, IOfflineModeManager offlineModeManager) : base(offlineModeManager)
        {
            this.taskFactoryHelper = taskFactoryHelper;
            this.asyncEventHelper = asyncEventHelper;
            this.exceptionLogger = exceptionLogger;
            this.dialogFactory = dialogFactory;
        }

        /// <summary>
        /// Should be raised when document deleted shell dialog is canceled.
        /// </summary>
        public event DocumentDeletedShellDialogResultEventHandler DeletedShellDialogResultEvent;

        /// <summary>
        /// Returns value of the document deleted shell dialog result.
        /// </summary>
        /// <returns>Document deleted shell dialog result.</returns>
        public IDocumentDeletedShellDialogResult CheckResult()
        {
            return documentDeletedShellDialogResult;
        }

        /// <summary>
        /// Shows the document deleted shell dialog which shows when unable to open a document that was recently deleted.
        /// </summary>
        /// <param name="parentWindowHandle">Even this dialog is MainWindow we still need the handle so it can be passed from the API and set its owner as the MainWindow of the calling application even it looks similar</param>
        /// <param name="raiseEvent">Indicates are there needed to raise event with result from that method or return result from the method.</param>
        public void Show([JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool raiseEvent = true)
        {
            // Unlike the other proxies, this runs on the calling thread with no exception handler.
            // An exception from authentication or the message box reaches the caller, and the
            // result stays uninitialized.
            documentDeletedShellDialogResult = new DocumentDeletedShellDialogResult();
            // An authentication failure is reported through PopulateResult, and no message box is
            // shown.
            if (!TryAuthenticate(operationResult => PopulateResult(operationResult, raiseEvent), parentWindowHandle: parentWindowHandle))
            {
                return;
            }

            // The message text comes from the BusinessLogic resources through the Resources alias.
            // The caption comes from the Presentation resources by full name.
            dialogFactory.ShowMessageBox(parentWindowHandle, Resources.FailedDocumentChangesWarning,
                Presentation.Properties.Resources.WarningCaption, MessageBoxButton.OK,
                MessageBoxImage.Warning);

            // Only an OK button is offered, so closing the box always counts as Success.
            PopulateResult(ExtensibilityResult.Success, raiseEvent);
        }


        private void PopulateResult(ExtensibilityResult result, bool raiseEvent = true)
        {
            // The event is raised only when raiseEvent is true.
            if (raiseEvent)
            {
                var eventArg = new DocumentDeletedShellDialogResultEventArg(result);
                TraceHelper.TraceEvent(DeletedShellDialogResultEvent,
                    typeof(DocumentDeletedShellDialogResultEventArg), eventArg);
                asyncEventHelper.RaiseAsyncEvent(() =>
                                                     DeletedShellDialogResultEvent != null,
                                                 () => DeletedShellDialogResultEvent.Invoke(this, eventArg));
            }

            // Filled in regardless of raiseEvent, so CheckResult works for callers that do not
            // subscribe.
            documentDeletedShellDialogResult.NullCheck(i => i.InitializeResult(result));
        }

        /// <summary>
        /// Explicit interface member that forwards to the base, so the context can be set through
        /// IDocumentDeletedShellDialogProxy.
        /// </summary>
        void IDocumentDeletedShellDialogProxy.SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
        }
    }
}
