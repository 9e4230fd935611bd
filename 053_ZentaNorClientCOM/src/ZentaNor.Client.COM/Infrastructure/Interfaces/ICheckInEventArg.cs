using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Defines the representation of <see cref="ICheckInResult"/> interface return type as see by COM object listeners.
/// </summary>
[ComVisible(true)]
[Guid("354947E4-451D-4C44-8752-FD571C579132")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface ICheckInEventArg {
    /// <summary>
    /// Gets the result of the check-in operation.
    /// </summary>
    [DispId(1)]
    int Result { get; }
}
