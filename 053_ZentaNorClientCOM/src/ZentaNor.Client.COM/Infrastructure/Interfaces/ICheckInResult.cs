using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Defines the entity, which holds the result of the check-in operation.
/// </summary>
[ComVisible(true)]
[Guid("5C58363C-C38F-435C-9A64-9F7839739BCB")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface ICheckInResult {
    /// <summary>
    /// Gets the information whether the process has been finished or not.
    /// </summary>
    [DispId(1)]
    bool ResultReady { get; }

    /// <summary>
    /// Gets the result of the <see cref="IExtensibilityContext.ShowCheckInDialog"/>.
    /// </summary>
    [DispId(2)]
    int Result { get; }

    /// <summary>
    /// Entry point to initialize the check-in operation result.
    /// </summary>
    /// <param name="result">The <see cref="ExtensibilityResult"/> object.</param>
    [ComVisible(false)]
    void InitializeResult(ExtensibilityResult result);
}
