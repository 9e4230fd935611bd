/*
 * Pollable result of a batch new-version upload. ResultReady, Result and the per-document
 * collection are readable over COM. InitializeResult is marked not COM-visible and takes the
 * outcome and the collection together.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("4503175E-962C-42A5-9556-408F6B245CAC")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentsNewVersionUploadFinishedResult
    {
        [DispId(1)]
        bool ResultReady { get; }

        [DispId(2)]
        int Result { get; }

        [DispId(3)]
        IDocumentsNewVersionUploadResultCollection DocumentNewVersionUploadResult { get; }

        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, IDocumentsNewVersionUploadResultCollection documentNewVersionUploadResult);
    }
}
