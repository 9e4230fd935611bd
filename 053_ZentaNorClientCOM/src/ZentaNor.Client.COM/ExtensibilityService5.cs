/*
 * Fifth level: it adds Import3, which takes the newer IImportDocumentsRequestCollection2, along
 * with its per-document event, finished event and result check, all forwarded to
 * IExtensibilityServiceImpl5. Import2 and its level-2 events are inherited and still route to
 * Impl3, so the two import paths report through different impl references. The COM event source
 * becomes IExtensibilityEvents4.
 */
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Infrastructure
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IExtensibilityEvents4))]
    [ProgId("ZentaNor.ExtensibilityService5")]
    [Guid("1A64DFCB-C99E-4A06-91FE-7FA24D6DD549")]
    public class ExtensibilityService5 : ExtensibilityService4, IExtensibilityService5
    {
        [ComVisible(false)]
        public IExtensibilityServiceImpl5 ExtensibilityServiceImpl5 { get; set; }

        public ExtensibilityService5(IExtensibilityServiceImpl extensibilityServiceImpl, IExtensibilityServiceImpl2 extensibilityServiceImpl2, IExtensibilityServiceImpl3 extensibilityServiceImpl3, IExtensibilityServiceImpl4 extensibilityServiceImpl4, IExtensibilityServiceImpl5 extensibilityServiceImpl5)
            : base(extensibilityServiceImpl, extensibilityServiceImpl2, extensibilityServiceImpl3, extensibilityServiceImpl4)
        {
            this.ExtensibilityServiceImpl5 = extensibilityServiceImpl5;
        }

        /// <summary>
        /// The inherited chain up to Impl4 runs first, then Impl5.
        /// </summary>
        public override void SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
            ExtensibilityServiceImpl5.SetAuthorizationContext(context);
        }

        /// <summary>
        /// The cast requires Impl5 to implement IExtensibilityService5; otherwise the call throws
        /// InvalidCastException.
        /// </summary>
        public void Import3(IImportDocumentsRequestCollection2 importRequests, bool raiseEvent = true) => ((IExtensibilityService5) ExtensibilityServiceImpl5).Import3(importRequests, raiseEvent);

        public IDocumentsImportFinishedResult3 CheckDocumentsImportFinishedResult3() => ExtensibilityServiceImpl5.CheckDocumentsImportFinishedResult3();

        public event DocumentImportedEvent3Handler DocumentImported3Event { add { ExtensibilityServiceImpl5.DocumentImported3Event += value; } remove { ExtensibilityServiceImpl5.DocumentImported3Event -= value; } }

        /// <summary>
        /// The impl-side event is named DocumentImportFinished3Event, with singular Document, so
        /// searching the impl for this event's own name will not find its target.
        /// </summary>
        public event DocumentsImportFinishedEvent3Handler DocumentsImportFinished3Event { add { ExtensibilityServiceImpl5.DocumentImportFinished3Event += value; } remove { ExtensibilityServiceImpl5.DocumentImportFinished3Event -= value; } }
    }
}
