/*
 * Polled counterpart of ISaveEventArg: callers check ResultReady before trusting Result, the file
 * names and DocumentInfo. InitializeResult fills them from an ExtensibilityResult and a concrete
 * DocumentInfo. It is hidden from COM, so COM clients only see read-only properties.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Models;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("ECADCE05-F6E9-4C1C-AA42-0BD32A5D3FF6")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISaveResult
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
        IDocumentInfo DocumentInfo { get; }
        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, string originalFileName, string savedFileName, DocumentInfo documentInfo);
    }
}
