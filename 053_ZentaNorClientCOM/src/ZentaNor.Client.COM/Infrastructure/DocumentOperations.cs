/*
 * Exposes document state operations to COM by forwarding each call to an injected implementation.
 * Unlike the dialog wrappers, it declares no events and no connection point interface.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System;
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("F28E8D74-F5E2-4585-A21B-84587CA6CDBA")]
    [ProgId("ZentaNor.DocumentOperations")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DocumentOperations : StandardOleMarshalObject, IDocumentOperations
    {
        [ComVisible(false)]
        public IDocumentOperationsImpl DocumentOperationsImpl { get; set; }

        public DocumentOperations(IDocumentOperationsImpl documentOperationsImpl)
        {
            DocumentOperationsImpl = documentOperationsImpl;
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            DocumentOperationsImpl.SetAuthorizationContext(context);
        }

        /// <summary>
        /// Marked obsolete without a message, so managed callers get only a compiler warning. COM
        /// clients still see and can call it. The int state passes through without any check here.
        /// </summary>
        [Obsolete]
        public void SetAttachmentState(string localPath, int state)
        {
            DocumentOperationsImpl.SetAttachmentState(localPath, state);
        }

        public void SetDocumentState(string localPath, int state)
        {
            DocumentOperationsImpl.SetDocumentState(localPath, state);
        }
    }
}
