using System;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Models;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Represents the open operation's result.
    /// </summary>
    [Guid("1E71D1A5-F0B6-47B4-ABF8-D83B9E6B90D8")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IOpenResult
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        [DispId(1)]
        string Id { get; }

        /// <summary>
        /// Gets a value indicating whether the result's content is available.
        /// </summary>
        /// <value>
        /// <c>true</c> if the result's content is available; otherwise, <c>false</c>.
        /// </value>
        [DispId(2)]
        bool ResultReady { get; }

        /// <summary>
        /// Gets the result.
        /// </summary>
        [DispId(3)]
        int Result { get; }

        /// <summary>
        /// Gets the file path.
        /// </summary>
        [DispId(4)]
        string FilePath { get; }

        /// <summary>
        /// Gets the document information.
        /// </summary>
        [DispId(5)]
        IDocumentInfo DocumentInfo { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is read only; otherwise, <c>false</c>.
        /// </value>
        [DispId(6)]
        bool IsReadOnly { get; }

        /// <summary>
        /// Initializes the result content when ResultReady is TRUE.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="filePath">The file path.</param>
        /// <param name="documentInfo">The document information.</param>
        /// <param name="isReadOnly">if set to <c>true</c> [is read only].</param>
        [ComVisible(false)]
        void InitializeResult(ExtensibilityResult result, string filePath, DocumentInfo documentInfo, bool isReadOnly = false);
    }
}
