/*
 * Forwards the deleted-document shell dialog to its proxy without tracing: event subscription, the
 * result check, the authorization context and the call that shows the dialog. Only Show changes
 * anything on the way, by passing the parent window handle through
 * ComDataHelper.CheckParentWindowHandle first. Exceptions from the helper or the proxy reach the
 * caller unchanged.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Infrastructure;

namespace ZentaNor.Client.BusinessLogic
{
    /// <inheritdoc cref="IDocumentDeletedShellDialogImpl" />
    public class DocumentDeletedShellDialogImpl : IDocumentDeletedShellDialogImpl
    {
        private readonly IDocumentDeletedShellDialogProxy documentDeletedShellDialogProxy;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentDeletedShellDialogImpl"/> class.
        /// </summary>
        /// <param name="documentDeletedShellDialogProxy">The document Deleted Shell Dialog proxy.</param>
        public DocumentDeletedShellDialogImpl(IDocumentDeletedShellDialogProxy documentDeletedShellDialogProxy)
        {
            this.documentDeletedShellDialogProxy = documentDeletedShellDialogProxy;
        }

        /// <inheritdoc />
        public event DocumentDeletedShellDialogResultEventHandler DeletedShellDialogResultEvent
        {
            add
            {
                // Handlers are stored on the proxy, so adding or removing one here is the same as
                // doing it on the proxy directly.
                this.documentDeletedShellDialogProxy.DeletedShellDialogResultEvent += value;
            }
            remove
            {
                this.documentDeletedShellDialogProxy.DeletedShellDialogResultEvent -= value;
            }
        }

        public IDocumentDeletedShellDialogResult CheckResult()
        {
            return this.documentDeletedShellDialogProxy.CheckResult();
        }

        /// <inheritdoc />
        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            this.documentDeletedShellDialogProxy.SetAuthorizationContext(context);
        }

        /// <inheritdoc />
        public void Show(object parentWindowHandle = null, bool raiseEvent = true)
        {
            var parentHandle = ComDataHelper.CheckParentWindowHandle(parentWindowHandle);

            // raiseEvent is passed on unchanged, and the proxy decides whether
            // DeletedShellDialogResultEvent fires.
            this.documentDeletedShellDialogProxy.Show(parentHandle, raiseEvent);
        }
    }
}
