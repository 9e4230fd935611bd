/*
 * Lets COM callers set echoing states on documents and attachments, and lock or unlock a document
 * against other processes. Each member makes a single adapter call, casting integer states to
 * EchoingFileState.
 */
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using System;

namespace ZentaNor.Client.Extensibility
{
    // ReSharper disable once UnusedMember.Global - used in COM
    public class DocumentOperationsProxy2 : Common.Contracts.AutorizationContextBase, IDocumentOperations2Proxy
    {
        private readonly IExceptionLogger exceptionLogger;
        private readonly IEchoingServiceAdapter echoingServiceAdapter;

        public DocumentOperationsProxy2(
            IEchoingServiceAdapter echoingServiceAdapter,
            IExceptionLogger exceptionLogger, 
            IOfflineModeManager offlineModeManager) : base(offlineModeManager)
        {
            this.exceptionLogger = exceptionLogger;
            this.echoingServiceAdapter = echoingServiceAdapter;
        }

        [System.Obsolete]
        public void SetAttachmentState(string fullFilePath, int state)
        {
            // Sends only the path and the state. The current user id is not looked up.
            echoingServiceAdapter.UpdateAttachmentState(fullFilePath, (EchoingFileState)state);
        }
        public void SetDocumentState(string localPath, int state)
        {
            // Blocks on GetCurrentUserId until the id is available, then updates the state for
            // that user.
            echoingServiceAdapter.UpdateDocumentState(echoingServiceAdapter.GetCurrentUserId().Result, localPath, (EchoingFileState)state);
        }

        public void LockDocument(string localPath)
        {
            // Locking and unlocking both call UpdateIndependentProcessLocker and differ only in
            // the flag: true here, false in UnlockDocument.
            echoingServiceAdapter.UpdateIndependentProcessLocker(localPath, true);
        }

        public void UnlockDocument(string localPath)
        {
            echoingServiceAdapter.UpdateIndependentProcessLocker(localPath, false);
        }

        #region Explicit interface implementations
        /// <summary>
        /// Forwards to the base class, which keeps the authorization context.
        /// </summary>
        void IDocumentOperations2Proxy.SetAuthorizationContext(IAuthorizationContext context) => base.SetAuthorizationContext(context);
        #endregion
    }
}
