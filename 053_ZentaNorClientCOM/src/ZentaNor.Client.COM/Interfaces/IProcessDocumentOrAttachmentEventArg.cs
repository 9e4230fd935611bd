using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Event arguments for attachment and document opening.
    /// </summary>
    [Guid("001BD9B1-F654-48E6-9608-9B0C0D3942C1")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IProcessDocumentOrAttachmentEventArg
    {
        /// <summary>
        /// Gets the result of the operation.
        /// </summary>
        [DispId(1)]
        int Result { get; }
   
        /// <summary>
        /// Gets the file path.
        /// </summary>
        [DispId(2)]
        string FilePath { get; }

        /// <summary>
        /// Gets the type of document.
        /// </summary>
        [DispId(3)]
        int DocumentType { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is read only; otherwise, <c>false</c>.
        /// </value>
        [DispId(4)]
        bool IsReadOnly { get; }

        /// <summary>
        /// Gets the document info.
        /// </summary>
        [DispId(5)]
        IDocumentInfo DocumentInfo { get; }

        /// <summary>
        /// Gets the document attachment info.
        /// </summary>
        [DispId(6)]
        IDocumentAttachmentInfo AttachmentInfo { get; }
    }
}
