/*
 * Dispatch event interface with one method matching UploadDocumentDialogResultEventHandler, so COM
 * clients receive the upload dialog outcome as an IUploadDocumentDialogResultEventArg.
 */
using ZentaNor.Client.COM.Helpers;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("869A8092-105D-4FE4-9C9D-5026309142F4")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUploadDocumentDialogEvents
    {
        [DispId(1)]
        void UploadDocumentDialogResultEvent(object sender, IUploadDocumentDialogResultEventArg arg);
    }
}
