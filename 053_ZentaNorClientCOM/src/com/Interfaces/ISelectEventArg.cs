/*
 * Event payload for document-only selection, holding the integer result and an
 * IDocumentInfoCollection of the chosen documents.
 */
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.COM.Helpers;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("478CA061-EB0C-49C8-9648-E6D548428D58")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISelectEventArg
    {
        [DispId(1)]
        int Result { get; }
        [DispId(2)]
        IDocumentInfoCollection SelectedDocuments { get; }
    }
}
