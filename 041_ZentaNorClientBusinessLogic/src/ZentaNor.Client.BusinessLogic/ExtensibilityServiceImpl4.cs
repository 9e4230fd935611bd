/*
 * Adds a web document lookup by identifier and version on top of the level-3 service and sends it
 * to a level-4 proxy. The first three providers are passed to the base constructor, so building
 * this type needs all four.
 */
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Decorators.Contract;

namespace ZentaNor.Client.BusinessLogic
{
    public class ExtensibilityServiceImpl4 : ExtensibilityServiceImpl3, IExtensibilityServiceImpl4
    {
        private readonly IExtensibilityServiceProxy4 extensibilityServiceProxy4;

        public ExtensibilityServiceImpl4(IExtensibilityProvider extensibilityProvider, IExtensibilityServiceProxy2 extensibilityServiceProxy2, IExtensibilityServiceProxy3 extensibilityServiceProxy3, IExtensibilityServiceProxy4 extensibilityServiceProxy4)
            : base(extensibilityProvider, extensibilityServiceProxy2, extensibilityServiceProxy3)
        {
            this.extensibilityServiceProxy4 = extensibilityServiceProxy4;
        }

        /// <summary>
        /// The base runs first, so the context passes through the level-3 chain before this proxy
        /// gets it; if the base throws, this proxy never receives the new context.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
            extensibilityServiceProxy4.SetAuthorizationContext(context);
        }

        /// <summary>
        /// Both arguments reach the proxy unchanged; nothing here checks for an empty identifier or
        /// a negative version.
        /// </summary>
        public IGetDocumentInfoResult2 GetWebDocumentInfo(string documentId, int version)
        {
            return extensibilityServiceProxy4.GetWebDocumentInfo(documentId, version);
        }

    }
}
