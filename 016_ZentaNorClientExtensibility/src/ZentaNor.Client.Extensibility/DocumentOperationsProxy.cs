/*
 * Forwards document and attachment state changes from COM callers to the echoing service adapter.
 * The integer state is cast to EchoingFileState with no range check.
 */
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;



namespace ZentaNor.Client.Extensibility
{
    // ReSharper disable once UnusedMember.Global - used in COM
    public class DocumentOperationsProxy : Common.Contracts.AutorizationContextBase, IDocumentOperationsProxy
    {
        private readonly IExceptionLogger exceptionLogger;
        private readonly IEchoingServiceAdapter adapter;

        public DocumentOperationsProxy(IExceptionLogger logger, IEchoingServiceAdapter echoingServiceAdapter, IOfflineModeManager offlineModeManager) 
            : base(offlineModeManager)
        {
            this.exceptionLogger = logger;
            this.adapter = echoingServiceAdapter;
        }

        public void SetDocumentState(string localPath, int state)
        {
            // Blocks on the current user id task before updating, so the call does not return
            // until the id is available.
            adapter.UpdateDocumentState(adapter.GetCurrentUserId().Result, localPath, (EchoingFileState)state);
        }

        [System.Obsolete]
        public void SetAttachmentState(string localPath, int state)
        {
            // Unlike SetDocumentState, no user id is sent. The path and the cast state are passed
            // straight through.
            adapter.UpdateAttachmentState(localPath, (EchoingFileState) state);
        }

        #region Explicit interface implementations
        /// <summary>
        /// Forwards to the base class, which stores the authorization context.
        /// </summary>
        void IDocumentOperationsProxy.SetAuthorizationContext(IAuthorizationContext context) => base.SetAuthorizationContext(context);
        #endregion
    }
}
