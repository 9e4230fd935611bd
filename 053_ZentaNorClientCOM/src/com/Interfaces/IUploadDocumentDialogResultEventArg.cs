/*
 * Event payload for the upload dialog result, carrying the integer Result and an IDocumentInfo3
 * under dispatch IDs 1 and 2.
 */
using ZentaNor.Client.COM.Helpers;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("FF832277-FED8-4B39-8A19-337A56BDF2D6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUploadDocumentDialogResultEventArg
    {
        [DispId(1)]
        int Result { get; }
        [DispId(2)]
        IDocumentInfo3 DocumentInfo { get; }
    }
}
