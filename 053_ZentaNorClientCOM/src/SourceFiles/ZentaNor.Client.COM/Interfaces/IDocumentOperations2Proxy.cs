using ZentaNor.Client.COM.Helpers;
using System;
using System.Runtime.Remoting.Messaging;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Managed counterpart of IDocumentOperations2, with the same members and no DispIds.
    /// </summary>
    public interface IDocumentOperations2Proxy
    {
        void SetAuthorizationContext(IAuthorizationContext context);

        /// <summary>
        /// Sets the local document state
        /// </summary>
        /// <param name="localPath">Downloaded document path</param>
        /// <param name="state">Zero is InProgress, One is LockFailed</param>
        [Obsolete]        void SetAttachmentState(string localPath, int state);
        /// <summary>
        /// Zero is InProgress, one is LockFailed, as on SetAttachmentState.
        /// </summary>
        void SetDocumentState(string localPath, int state);
        void LockDocument(string localPath);
        void UnlockDocument(string localPath);
    }
}
