/*
 * Dispatch-only event argument for a finished batch new-version upload. It pairs the overall
 * integer outcome with the per-document result collection.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("D301D03A-4587-49E4-AA11-088B153D2853")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDocumentsNewVersionUploadFinishedEventArg
    {
        [DispId(1)]
        int Result { get; }

        [DispId(2)]
        IDocumentsNewVersionUploadResultCollection DocumentsNewVersionUploadResultCollection { get; }
    }
}
