using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Defines the entity, which holds information about the result of a file attachment operation.
/// </summary>
[ComVisible(true)]
[Guid("187C1EF7-DCE2-4C07-B763-06CB7F13DF76")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IAttachmentOperationResult
{
    /// <summary>
    /// Gets the information whether the process has been finished or not.
    /// </summary>
    [DispId(1)]
    bool ResultReady { get; }

    /// <summary>
    /// Gets the result of the <see cref="ExtensibilityResult"/> operation.
    /// </summary>
    [DispId(2)]
    int Result { get; }

    /// <summary>
    /// Gets the save result information for current attachment operation.
    /// </summary>
    [DispId(3)]
    ISaveAttachmentInfo AttachmentInfo { get; }

    /// <summary>
    /// Entry point to initialize the operation result.
    /// </summary>
    /// <param name="result">The <see cref="ExtensibilityResult"/> object.</param>
    /// <param name="attachmentInfo">The <see cref="ISaveAttachmentInfo"/> information."/></param>
    [ComVisible(false)]
    void InitializeResult(ExtensibilityResult result, ISaveAttachmentInfo attachmentInfo);
}
