/*
 * Pollable counterpart of the download event argument, with ResultReady added at id 1. The
 * COM-hidden InitializeResult takes the outcome, file path and document info in a single call.
 */
using ZentaNor.Client.COM.Models;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("42C7DBD2-9FCB-41D7-8C2F-8C689C5ADE1D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDownloadResult
    {
        [DispId(1)]
        bool ResultReady { get; }

        [DispId(2)]
        int Result { get; }

        [DispId(3)]
        string FilePath { get; }

        [DispId(4)]
        IDocumentInfo DocumentInfo { get; }

        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, string filePath, IDocumentInfo documentInfo);
    }
}
