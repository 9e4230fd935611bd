using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Models;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Represents the operation result to open a document or an attachment.
    /// </summary>
    [Guid("8ECF764C-60EE-4E8C-9E62-766576D3DE5C")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IOpenDocumentOrAttachmentResult
    {
        /// <summary>
        /// Gets a value that indicates whether the result's content is available.
        /// </summary>
        [DispId(1)]
        bool ResultReady { get; }

        /// <summary>
        /// Gets the operation result.
        /// </summary>
        [DispId(2)]
        int Result { get; }

        /// <summary>
        /// Gets the type of document.
        /// </summary>
        [DispId(3)]
        int DocumentType { get; }

        /// <summary>
        /// Gets the local file path.
        /// </summary>
        [DispId(4)]
        string FilePath { get; }

        /// <summary>
        /// Gets whether the result corresponds to a read only open operation.
        /// </summary>
        [DispId(5)]
        bool IsReadOnly { get; }

        /// <summary>
        /// Gets document information corresponding to the operation.
        /// </summary>
        [DispId(6)]
        IDocumentInfo DocumentInfo { get; }

        /// <summary>
        /// Gets document attachment information corresponding to the operation
        /// </summary>
        [DispId(7)]
        IDocumentAttachmentInfo AttachmentInfo { get; }

        /// <summary>
        /// Initializes the result when available.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="filePath">The file path.</param>
        /// <param name="documentType">Type of the document.</param>
        /// <param name="documentInfo">The document information.</param>
        /// <param name="documentAttachmentInfo">The document attachment information.</param>
        /// <param name="isReadOnly">if set to <c>true</c> [is read only].</param>
        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, string filePath, DocumentType documentType, IDocumentInfo documentInfo, IDocumentAttachmentInfo documentAttachmentInfo, bool isReadOnly = false);
    }
}
