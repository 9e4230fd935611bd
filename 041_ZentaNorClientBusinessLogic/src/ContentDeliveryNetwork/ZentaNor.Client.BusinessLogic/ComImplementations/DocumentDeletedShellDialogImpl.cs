/*
 * Wraps a proxy for the dialog about a deleted document and forwards each call to it. The members
 * fit a sequence of setting the authorization context, showing the dialog, and then reading the
 * outcome. The outcome comes either through CheckResult or through DeletedShellDialogResultEvent,
 * whose subscriptions live on the proxy.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class DocumentDeletedShellDialogImpl : IDocumentDeletedShellDialogImpl
    {
        private readonly IDocumentDeletedShellDialogProxy documentDeletedShellDialogProxy;

        public DocumentDeletedShellDialogImpl(IDocumentDeletedShellDialogProxy documentDeletedShellDialogProxy)
        {
            this.documentDeletedShellDialogProxy = documentDeletedShellDialogProxy;
        }

        public event COM.Infrastructure.DocumentDeletedShellDialogResultEventHandler DeletedShellDialogResultEvent
        {
            add => documentDeletedShellDialogProxy.DeletedShellDialogResultEvent += value;
            remove => documentDeletedShellDialogProxy.DeletedShellDialogResultEvent -= value;
        }

        public IDocumentDeletedShellDialogResult CheckResult()
        {
            return documentDeletedShellDialogProxy.CheckResult();
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            documentDeletedShellDialogProxy.SetAuthorizationContext(context);
        }

        public void Show(object? parentWindowHandle = null, bool raiseEvent = true)
        {
            // The handle is checked through ComDataHelper first, and the proxy receives the
            // checked value rather than the raw argument.
            var handle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);
            documentDeletedShellDialogProxy.Show(handle, raiseEvent);
        }
    }
}
