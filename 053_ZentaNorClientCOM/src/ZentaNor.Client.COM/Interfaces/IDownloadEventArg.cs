/*
 * Event argument for a finished download. It gives COM clients the integer outcome, the local file
 * path and the document information at dispatch ids 1 to 3.
 */
using ZentaNor.Client.COM.Models;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("B7AFD0EB-7F4A-4ED1-BFA9-8DE66DBEF42A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IDownloadEventArg
    {
        [DispId(1)]
        int Result { get; }

        [DispId(2)]
        string FilePath { get; }

        [DispId(3)]
        IDocumentInfo DocumentInfo { get; }
    }
}
