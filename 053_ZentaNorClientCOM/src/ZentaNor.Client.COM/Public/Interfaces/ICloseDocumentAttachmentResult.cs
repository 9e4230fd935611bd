using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Defines the entity, which holds the result of async close document dialog with attachment.
/// </summary>
[ComVisible(true)]
[Guid("c0dde0f2-d865-4355-bbd5-d7e22366bcf3")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface ICloseDocumentAttachmentResult
{
    /// <summary>
    /// Gets the information whether the process has been finished or not.
    /// </summary>
    [DispId(1)]
    bool ResultReady { get; }

    /// <summary>
    /// Gets the result of the <see cref="IExtensibilityContext.ShowFileCloseDialogAsync"/> method.
    /// </summary>
    [DispId(2)]
    int Result { get; }

    /// <summary>
    /// If result contains attachment file, this property will contains information about saved file.
    /// otherwise null will be returned.
    /// </summary>
    [DispId(3)]
    IDocumentAttachmentInfo AttachmentInfo { get; }

    /// <summary>
    /// Gets the attachment file path where it is temporary stored in the local machine.
    /// </summary>
    [DispId(4)]
    string AttachmentPath { get; }
}
