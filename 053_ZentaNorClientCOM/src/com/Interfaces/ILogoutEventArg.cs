/*
 * Empty IDispatch interface through which COM clients receive a LogoutEventArg.
 */
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    [ComVisible(true)]
    [Guid("F670021B-87AA-4E0D-AE66-6CA45D622776")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ILogoutEventArg
    {
    }
}
