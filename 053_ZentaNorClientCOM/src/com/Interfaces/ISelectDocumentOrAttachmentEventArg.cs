/*
 * Event payload for a combined selection: an integer result plus separate collections of selected
 * documents and selected attachments. It is delivered through
 * SelectDocumentOrAttachmentResultEventHandler.
 */
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.COM.Helpers;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("A8695E6C-C9B9-447F-B661-CCFBB617CD58")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISelectDocumentOrAttachmentEventArg
    {
        [DispId(1)]
        int Result { get; }
        [DispId(2)]
        IDocumentInfoCollection SelectedDocuments { get; }
        [DispId(3)]
        IDocumentAttachmentInfoCollection SelectedAttachments { get; }
    }
}
