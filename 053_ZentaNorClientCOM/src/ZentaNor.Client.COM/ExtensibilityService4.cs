/*
 * Fourth level: it keeps everything from ExtensibilityService3 and adds a web document lookup by
 * id and version through IExtensibilityServiceImpl4, which also joins the authorization chain. It
 * reuses IExtensibilityEvents3 as its COM event source, so COM sinks see the same event set as at
 * level three.
 */
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Infrastructure
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IExtensibilityEvents3))]
    [ProgId("ZentaNor.ExtensibilityService4")]
    [Guid("9F133529-77E6-4AA2-9B2A-859B4A15FEF4")]
    public class ExtensibilityService4 : ExtensibilityService3, IExtensibilityService4
    {
        [ComVisible(false)]
        public IExtensibilityServiceImpl4 ExtensibilityServiceImpl4 { get; set; }

        public ExtensibilityService4(IExtensibilityServiceImpl extensibilityServiceImpl, IExtensibilityServiceImpl2 extensibilityServiceImpl2, IExtensibilityServiceImpl3 extensibilityServiceImpl3, IExtensibilityServiceImpl4 extensibilityServiceImpl4)
            : base(extensibilityServiceImpl, extensibilityServiceImpl2, extensibilityServiceImpl3)
        {
            this.ExtensibilityServiceImpl4 = extensibilityServiceImpl4;
        }

        /// <summary>
        /// The inherited chain through Impl3 runs first, then Impl4.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
            ExtensibilityServiceImpl4.SetAuthorizationContext(context);
        }

        /// <summary>
        /// version is an int here, unlike the object version taken by Checkout2 and Download2.
        /// </summary>
        public IGetDocumentInfoResult2 GetWebDocumentInfo(string documentId, int version) => ExtensibilityServiceImpl4.GetWebDocumentInfo(documentId, version);
    }
}
