/*
 * Exposes document state and lock operations to COM clients through IDocumentOperations2, passing
 * each call unchanged to the IDocumentOperations2Impl given to the constructor. The wrapper keeps
 * no state of its own. Because it derives from StandardOleMarshalObject, calls arriving from other
 * apartments go through the standard COM marshaler.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System;
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("B757668B-0A07-47CD-B32A-EB45683A34E6")]
    [ProgId("ZentaNor.DocumentOperations2")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class DocumentOperations2 : StandardOleMarshalObject, IDocumentOperations2
    {
        /// <summary>
        /// Hidden from COM. It is the only target of every method below, so a null value makes each
        /// call throw NullReferenceException.
        /// </summary>
        [ComVisible(false)]
        public IDocumentOperations2Impl DocumentOperations2Impl { get; set; }

        public DocumentOperations2(IDocumentOperations2Impl documentOperations2Impl)
        {
            DocumentOperations2Impl = documentOperations2Impl;
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            DocumentOperations2Impl.SetAuthorizationContext(context);
        }

        [Obsolete]
        public void SetAttachmentState(string localPath, int state)
        {
            DocumentOperations2Impl.SetAttachmentState(localPath, state);
        }

        public void SetDocumentState(string localPath, int state)
        {
            DocumentOperations2Impl.SetDocumentState(localPath, state);
        }

        public void LockDocument(string localPath)
        {
            DocumentOperations2Impl.LockDocument(localPath);
        }

        public void UnlockDocument(string localPath)
        {
            DocumentOperations2Impl.UnlockDocument(localPath);
        }
    }
}
