/*
 * Sixth level: it adds uploading new document versions through IExtensibilityServiceImpl6, with a
 * result check and two events whose names differ only by Document versus Documents. It extends the
 * authorization chain by one more impl. Everything from levels one to five is inherited unchanged,
 * and the COM event source becomes IExtensibilityEvents5.
 */
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Infrastructure
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IExtensibilityEvents5))]
    [ProgId("ZentaNor.ExtensibilityService6")]
    [Guid("A7DB3D0C-7F45-45B1-AA8E-53F7ACAD6BCC")]
    public class ExtensibilityService6 : ExtensibilityService5, IExtensibilityService6
    {
        [ComVisible(false)]
        public IExtensibilityServiceImpl6 ExtensibilityServiceImpl6 { get; set; }

        public ExtensibilityService6(IExtensibilityServiceImpl extensibilityServiceImpl, IExtensibilityServiceImpl2 extensibilityServiceImpl2, IExtensibilityServiceImpl3 extensibilityServiceImpl3, IExtensibilityServiceImpl4 extensibilityServiceImpl4, IExtensibilityServiceImpl5 extensibilityServiceImpl5, IExtensibilityServiceImpl6 extensibilityServiceImpl6)
            : base(extensibilityServiceImpl, extensibilityServiceImpl2, extensibilityServiceImpl3, extensibilityServiceImpl4, extensibilityServiceImpl5)
        {
            this.ExtensibilityServiceImpl6 = extensibilityServiceImpl6;
        }

        /// <summary>
        /// On an ExtensibilityService6 the context reaches the base service, then Impl2, Impl3,
        /// Impl4, Impl5 and finally Impl6, because each override calls base before its own impl.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
            ExtensibilityServiceImpl6.SetAuthorizationContext(context);
        }

        /// <summary>
        /// The DTO is passed through as is, and the cast requires Impl6 to implement
        /// IExtensibilityService6.
        /// </summary>
        public void UploadDocumentsNewVersion(IDocumentsNewVersionUploadDto uploadDto, bool raiseEvent = true) => ((IExtensibilityService6) ExtensibilityServiceImpl6).UploadDocumentsNewVersion(uploadDto, raiseEvent);

        public IDocumentsNewVersionUploadFinishedResult CheckDocumentsNewVersionUploadResult() => ExtensibilityServiceImpl6.CheckDocumentsNewVersionUploadResult();

        /// <summary>
        /// The expression-bodied accessors act like the block form used at lower levels: the
        /// handlers are held by Impl6.
        /// </summary>
        public event DocumentNewVersionUploadFinishedHandler DocumentNewVersionUploadFinishedEvent { add => ExtensibilityServiceImpl6.DocumentNewVersionUploadFinishedEvent += value; remove => ExtensibilityServiceImpl6.DocumentNewVersionUploadFinishedEvent -= value; }

        /// <summary>
        /// This maps name for name to the impl's Documents… event, which is separate from the
        /// singular Document… event above.
        /// </summary>
        public event DocumentsNewVersionUploadFinishedHandler DocumentsNewVersionUploadFinishedEvent { add => ExtensibilityServiceImpl6.DocumentsNewVersionUploadFinishedEvent += value; remove => ExtensibilityServiceImpl6.DocumentsNewVersionUploadFinishedEvent -= value; }

    }
}
