/*
 * Polled form of the combined document-or-attachment selection. ResultReady tells a COM caller
 * whether Result and the two collections are filled yet. InitializeResult is invisible to COM and
 * stores the ExtensibilityResult with both collections.
 */
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Models;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("BD7C05E8-3FBF-4387-B56A-8760F1A0579B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISelectDocumentOrAttachmentResult
    {
        [DispId(1)]
        bool ResultReady { get; }
        [DispId(2)]
        int Result { get; }

        [DispId(3)]
        IDocumentInfoCollection SelectedDocuments { get; }

        [DispId(4)]
        IDocumentAttachmentInfoCollection SelectedAttachments { get; }

        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, IDocumentInfoCollection selectedDocuments, IDocumentAttachmentInfoCollection selectedAttachments);
    }
}
