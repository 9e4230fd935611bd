/*
 * Exposes this dialog to COM as a thin wrapper. Every method and the accessors of its one event
 * forward unchanged to the injected implementation, which does the work and holds the event
 * handlers. Because the class derives from StandardOleMarshalObject, calls from other COM
 * apartments are marshaled through the standard OLE proxy instead of reaching the object directly.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("10EF08F7-EC88-40C8-B279-AA4D1F7DACF7")]
    [ProgId("ZentaNor.DeletedShellDialog")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IDocumentDeletedShellDialogEvents))]
    public class DocumentDeletedShellDialog : StandardOleMarshalObject, IDocumentDeletedShellDialog
    {
        /// <summary>
        /// Hidden from COM. The constructor does not check it for null, so a null implementation
        /// fails with NullReferenceException on the first forwarded call.
        /// </summary>
        [ComVisible(false)]
        public IDocumentDeletedShellDialogImpl DocumentDeletedShellDialogImpl { get; set; }

        public DocumentDeletedShellDialog(IDocumentDeletedShellDialogImpl documentDeletedShellDialogImpl)
        {
            DocumentDeletedShellDialogImpl = documentDeletedShellDialogImpl;
        }

        public event DocumentDeletedShellDialogResultEventHandler DocumentDeletedShellDialogResultEvent
        {
            add => DocumentDeletedShellDialogImpl.DeletedShellDialogResultEvent += value;
            remove => DocumentDeletedShellDialogImpl.DeletedShellDialogResultEvent -= value;
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            DocumentDeletedShellDialogImpl.SetAuthorizationContext(context);
        }

        public IDocumentDeletedShellDialogResult CheckResult()
        {
            return DocumentDeletedShellDialogImpl.CheckResult();
        }

        public void Show(object parentWindowHandle = null, bool raiseEvent = true)
        {
            DocumentDeletedShellDialogImpl.Show(parentWindowHandle, raiseEvent);
        }
    }
}
