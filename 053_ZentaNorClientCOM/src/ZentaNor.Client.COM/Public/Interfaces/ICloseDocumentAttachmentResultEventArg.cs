using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Defines the representation of <see cref="ICloseDocumentAttachmentResult"/> interface return type as see by COM object listeners.
/// </summary>
[ComVisible(true)]
[Guid("f5ac2bc2-3b89-4805-9772-e6eb3e6dfc9e")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface ICloseDocumentAttachmentResultEventArg
{
    /// <summary>
    /// Gets the result of the <see cref="IExtensibilityContext.ShowFileCloseDialogAsync"/> method.
    /// </summary>
    [DispId(1)]
    int Result { get; }
    
    /// <summary>
    /// If result contains attachment, this property will contains information about saved file.
    /// otherwise null will be returned.
    /// </summary>
    [DispId(2)]
    IDocumentAttachmentInfo AttachmentInfo { get; }

    /// <summary>
    /// Gets the attachment file path where it is temporary stored in the local machine.
    /// </summary>
    [DispId(3)]
    string AttachmentPath { get; }
}
