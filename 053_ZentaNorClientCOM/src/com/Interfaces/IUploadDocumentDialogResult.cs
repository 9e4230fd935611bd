/*
 * Polled upload outcome: ResultReady, an integer Result and an IDocumentInfo3. InitializeResult is
 * hidden from COM and takes the interface type IDocumentInfo3, while the save results take
 * concrete models.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Models;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("DAF0A310-1B9D-4026-98F1-1F0F1A11DC02")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IUploadDocumentDialogResult
    {
        [DispId(1)]
        bool ResultReady { get; }
        [DispId(2)]
        int Result { get; }
        [DispId(3)]
        IDocumentInfo3 DocumentInfo { get; }
        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, IDocumentInfo3 documentInfo);
    }
}
