// Stand-in for the NETWORKLIST interop (Interop.NETWORKLIST) of the Windows Network List Manager (netprofm.dll), which the
// client asks whether the machine is on the Internet. Only that member is declared; it is called through IDispatch.
using System.Runtime.InteropServices;

namespace NETWORKLIST
{
    [ComImport, Guid("DCB00000-570F-4A9B-8D69-199FDBA5723B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetworkListManager
    {
        [DispId(5)]
        bool IsConnectedToInternet { get; }
    }

    [ComImport, Guid("DCB00000-570F-4A9B-8D69-199FDBA5723B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface NetworkListManager : INetworkListManager { }
}
