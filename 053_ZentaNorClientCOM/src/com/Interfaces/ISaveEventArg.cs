/*
 * Read-only payload handed to save-result handlers. It carries an integer result code, the file
 * name before and after saving, and the document's IDocumentInfo.
 */
using ZentaNor.Client.COM.Helpers;
using System;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("CC61E29C-D8A3-4C52-8F61-3A20B79DCEF8")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ISaveEventArg
    {
        [DispId(1)]
        int Result { get; }
        [DispId(2)]
        string OriginalFileName { get; }
        [DispId(3)]
        string SavedFileName { get; }
        [DispId(4)]
        IDocumentInfo DocumentInfo { get; }
    }
}
