/*
 * Polled result for sub-versioned saves, mirroring ISaveResult but exposing IDocumentInfo3. Read
 * ResultReady first. InitializeResult is hidden from COM and is the only setter in this interface;
 * it takes the ExtensibilityResult, both file names and a concrete DocumentInfo3.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Models;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("9AA8A015-408A-4375-BCAB-A38D28883898")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISaveWithSubVersioningResult
    {
        [DispId(1)]
        bool ResultReady { get; }
        [DispId(2)]
        int Result { get; }
        [DispId(3)]
        string OriginalFileName { get; }
        [DispId(4)]
        string SavedFileName { get; }
        [DispId(5)]
        IDocumentInfo3 DocumentInfo { get; }
        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, string originalFileName, string savedFileName, DocumentInfo3 documentInfo);
    }
}
