/*
 * Declares the managed contract for starting a document import session. Callers supply an
 * authorization context and a string collection of documents, and can read the outcome through
 * CheckResult or the initialization event.
 */
using ZentaNor.Client.COM.Helpers;

namespace ZentaNor.Client.COM.Interfaces
{
    public interface IDocumentsImportProxy
    {
        event DocumentsImportSessionInitializationResultEventHandler DocumentsImportSessionInitializationResultEvent;

        void SetAuthorizationContext(IAuthorizationContext context);
        IDocumentsImportSessionInitializationResult CheckResult();
        /// <summary>
        /// The journal attributes label the documents parameter DocumentForImporting. raiseEvent
        /// defaults to true when omitted.
        /// </summary>
        [JournalMethod]
        void InitializeImportSession([JournalParameter(Name = "DocumentForImporting")]IStringCollection documents, bool raiseEvent = true);
    }
}
