/*
 * COM contract for an upload dialog. ShowUploadDocumentDialog takes the file path, an optional
 * parent window handle passed as object, and raiseEvent defaulting to true.
 * CheckUploadDocumentDialogResult returns the polled result.
 */
using ZentaNor.Client.COM.Helpers;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("84BB2D17-3C3E-4AE8-B51C-EB23E8BDBCB1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUploadDocumentDialog
    {
        [DispId(1)]
        void SetAuthorizationContext(IAuthorizationContext context);

        [DispId(2)]
        void ShowUploadDocumentDialog(string filePath, object parentWindowHandle = null, bool raiseEvent = true);

        [DispId(3)]
        IUploadDocumentDialogResult CheckUploadDocumentDialogResult();
    }
}
