/*
 * Adds uploading of new document versions as the sixth layer of the extensibility chain. The
 * upload request, its result check and two completion events are forwarded to a sixth proxy. The
 * constructor takes one dependency per layer and hands the first five to
 * ExtensibilityServiceImpl5, so each shown layer stores the proxy whose number it carries.
 */
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.BusinessLogic.ComImplementations
{
    public class ExtensibilityServiceImpl6 : ExtensibilityServiceImpl5, IExtensibilityServiceImpl6
    {
        /// <summary>
        /// Backs the upload call, its result check and both upload events.
        /// </summary>
        private readonly IExtensibilityServiceProxy6 extensibilityServiceProxy6;

        /// <summary>
        /// Parameter order must match the base constructors, because each layer takes the proxies
        /// it stores by position.
        /// </summary>
        public ExtensibilityServiceImpl6(IExtensibilityProvider extensibilityProvider,
            IExtensibilityServiceProxy2 extensibilityServiceProxy2,
            IExtensibilityServiceProxy3 extensibilityServiceProxy3,
            IExtensibilityServiceProxy4 extensibilityServiceProxy4,
            IExtensibilityServiceProxy5 extensibilityServiceProxy5,
            IExtensibilityServiceProxy6 extensibilityServiceProxy6)
            : base(extensibilityProvider, extensibilityServiceProxy2, extensibilityServiceProxy3,
                extensibilityServiceProxy4, extensibilityServiceProxy5)
        {
            this.extensibilityServiceProxy6 = extensibilityServiceProxy6;
        }

        /// <summary>
        /// Handlers are stored on the sixth proxy, separately from the batch event below.
        /// </summary>
        public event DocumentNewVersionUploadFinishedHandler DocumentNewVersionUploadFinishedEvent
        {
            add => extensibilityServiceProxy6.DocumentNewVersionUploadFinishedEvent += value;
            remove => extensibilityServiceProxy6.DocumentNewVersionUploadFinishedEvent -= value;
        }

        /// <summary>
        /// Has its own handler type and is also stored on the sixth proxy.
        /// </summary>
        public event DocumentsNewVersionUploadFinishedHandler DocumentsNewVersionUploadFinishedEvent
        {
            add => extensibilityServiceProxy6.DocumentsNewVersionUploadFinishedEvent += value;
            remove => extensibilityServiceProxy6.DocumentsNewVersionUploadFinishedEvent -= value;
        }

        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
            // By this point the base calls have passed the context to proxies three, four and
            // five. Proxy six is last.
            extensibilityServiceProxy6.SetAuthorizationContext(context);
        }

        /// <summary>
        /// Reads from the same proxy that UploadDocumentsNewVersion uses. Nothing is cached here.
        /// </summary>
        public IDocumentsNewVersionUploadFinishedResult CheckDocumentsNewVersionUploadResult()
        {
            return extensibilityServiceProxy6.CheckDocumentsNewVersionUploadResult();
        }

        public void UploadDocumentsNewVersion(IDocumentsNewVersionUploadDto uploadDto, bool raiseEvent = true)
        {
            // The upload DTO and raiseEvent are passed unchanged, with no null check here.
            extensibilityServiceProxy6.UploadDocumentsNewVersion(uploadDto, raiseEvent);
        }
    }
}
