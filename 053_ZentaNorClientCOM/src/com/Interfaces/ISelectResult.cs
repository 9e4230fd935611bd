/*
 * Polled counterpart of ISelectEventArg: COM callers check ResultReady, then read Result and
 * SelectedDocuments. InitializeResult is hidden from COM and sets both from .NET code.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Models;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("0D3DD527-4D66-4FEB-A45E-23F2FD3719D1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISelectResult
    {
        [DispId(1)]
        bool ResultReady { get; }
        [DispId(2)]
        int Result { get; }

        [DispId(3)]
        IDocumentInfoCollection SelectedDocuments { get; }

        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, IDocumentInfoCollection selectedDocuments);
    }
}
