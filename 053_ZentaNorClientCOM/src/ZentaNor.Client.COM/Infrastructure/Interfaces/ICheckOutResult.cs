using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces;

/// <summary>
/// Defines the entity, which holds the result of the check-out operation.
/// </summary>
[ComVisible(true)]
[Guid("AA42FE59-0965-4378-ADC2-E78DE22F82C8")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface ICheckOutResult
{
    /// <summary>
    /// Gets the information whether the process has been finished or not.
    /// </summary>
    [DispId(1)] 
    bool ResultReady { get; }

    /// <summary>
    /// Gets the result of the <see cref="IExtensibilityContext.ShowCheckOutDialogAsync"/> operation.
    /// </summary>
    [DispId(2)]
    int Result { get; }

    /// <summary>
    /// Gets the file path where the checked-out document has been exported to.
    /// </summary>
    [DispId(3)]
    string FilePath { get; }

    /// <summary>
    /// Gets the information about the processed document.
    /// </summary>
    [DispId(4)]
    IDocumentInfo DocumentInfo { get; }

    /// <summary>
    /// Gets the value whether the checked-out document/s is read-only or not.
    /// </summary>
    [DispId(5)]
    bool IsReadOnly { get; }

    /// <summary>
    /// Entry point to initialize the check-out operation result.
    /// </summary>
    /// <param name="result">The <see cref="ExtensibilityResult"/> object.</param>
    /// <param name="filePath">The checked out file path.</param>
    /// <param name="documentInfo"><see cref="IDocumentInfo"/></param>
    /// <param name="isReadOnly">Whether the document is opened in read-only mode.</param>
    [ComVisible(false)]
    void InitializeResult(ExtensibilityResult result, string filePath = null, IDocumentInfo documentInfo = null, bool isReadOnly = false);
}
