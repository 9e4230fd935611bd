/*
 * Exposes an upload document dialog to COM. It forwards the dialog call, the result check, the
 * authorization context and the accessors of UploadDocumentDialogResultEvent to one injected
 * implementation.
 */
namespace ZentaNor.Client.COM.Infrastructure
{
    using System.Runtime.InteropServices;
    using Interfaces;

    [Guid("0EFCECF4-FBAD-4C16-870A-3B2A7397CD9B")]
    [ProgId("ZentaNor.UploadDocumentDialog")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IUploadDocumentDialogEvents))]
    public class UploadDocumentDialog : StandardOleMarshalObject, IUploadDocumentDialog
    {
        /// <summary>
        /// Not visible to COM. Handlers subscribe directly on this implementation, so swapping it
        /// later does not move them.
        /// </summary>
        [ComVisible(false)]
        public IUploadDocumentDialogImpl UploadDocumentDialogImpl { get; set; }

        public UploadDocumentDialog(IUploadDocumentDialogImpl uploadDocumentDialogImpl)
        {
            UploadDocumentDialogImpl = uploadDocumentDialogImpl;
        }

        public event UploadDocumentDialogResultEventHandler UploadDocumentDialogResultEvent
        {
            add => UploadDocumentDialogImpl.UploadDocumentDialogResultEvent += value;
            remove => UploadDocumentDialogImpl.UploadDocumentDialogResultEvent -= value;
        }

        public void SetAuthorizationContext(IAuthorizationContext context)
        {
            UploadDocumentDialogImpl.SetAuthorizationContext(context);
        }

        /// <summary>
        /// filePath is the only required argument. parentWindowHandle is typed object, so COM
        /// interop marshals it as a VARIANT, and it reaches the implementation untouched.
        /// </summary>
        public void ShowUploadDocumentDialog(string filePath, object parentWindowHandle = null, bool raiseEvent = true)
        {
            UploadDocumentDialogImpl.ShowUploadDocumentDialog(filePath, parentWindowHandle, raiseEvent);
        }

        public IUploadDocumentDialogResult CheckUploadDocumentDialogResult()
        {
            return UploadDocumentDialogImpl.CheckUploadDocumentDialogResult();
        }
    }
}
