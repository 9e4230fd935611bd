/*
 * Wraps a documents import proxy and forwards each call to it. The members fit a sequence of
 * setting an authorization context and then starting an import session with a collection of
 * document strings. The session initialization outcome is read through CheckResult or through the
 * initialization event, whose subscriptions are stored on the proxy.
 */
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class DocumentsImportImpl : IDocumentsImportImpl
    {
        private readonly IDocumentsImportProxy documentsImportProxy;

        public DocumentsImportImpl(IDocumentsImportProxy documentsImportProxy)
        {
            this.documentsImportProxy = documentsImportProxy;
        }

        public event DocumentsImportSessionInitializationResultEventHandler
            DocumentsImportSessionInitializationResultEvent
        {
            add => documentsImportProxy.DocumentsImportSessionInitializationResultEvent += value;
            remove => documentsImportProxy.DocumentsImportSessionInitializationResultEvent -= value;
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            documentsImportProxy.SetAuthorizationContext(context);
        }

        public IDocumentsImportSessionInitializationResult CheckResult()
        {
            return documentsImportProxy.CheckResult();
        }

        public void InitializeImportSession(IStringCollection documents, bool raiseEvent = true)
        {
            // raiseEvent goes to the proxy together with the documents, and it defaults to true.
            documentsImportProxy.InitializeImportSession(documents, raiseEvent);
        }
    }
}
