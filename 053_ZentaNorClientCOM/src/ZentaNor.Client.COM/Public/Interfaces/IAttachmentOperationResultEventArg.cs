using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Defines the representation of <see cref="IAttachmentOperationResult"/> interface return type as see by COM object listeners.
/// </summary>
[ComVisible(true)]
[Guid("AC42EF87-7EB6-46E3-AE96-E46EE5FA6397")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IAttachmentOperationResultEventArg
{
    /// <summary>
    /// Gets the result of the <see cref="ExtensibilityResult"/> operation.
    /// </summary>
    [DispId(1)]
    int Result { get; }

    /// <summary>
    /// Gets the save result information for current attachment operation.
    /// </summary>
    [DispId(2)]
    ISaveAttachmentInfo AttachmentInfo { get; }
}
