/*
 * Dispatch-only service contract that maps a full local file path to an NdDocumentInfo. Its only
 * member has no explicit dispatch id.
 */
using ZentaNor.Client.COM.Models;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("23B91145-AB0A-4485-BDAA-C077C303A97D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IEchoingDataService
    {
        NdDocumentInfo GetDocumentInfo(string fullFileNamePath);
    }
}
