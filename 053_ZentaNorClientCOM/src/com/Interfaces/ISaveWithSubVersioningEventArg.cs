/*
 * Same shape as ISaveEventArg, with a result code and the original and saved file names, except
 * that DocumentInfo is typed as IDocumentInfo3.
 */
using ZentaNor.Client.COM.Helpers;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("700AE2A9-9DD5-48FE-84E0-F134BB68BFB5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISaveWithSubVersioningEventArg
    {
        [DispId(1)]
        int Result { get; }
        [DispId(2)]
        string OriginalFileName { get; }
        [DispId(3)]
        string SavedFileName { get; }
        [DispId(4)]
        IDocumentInfo3 DocumentInfo { get; }
    }
}
