using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Event arguments for document opening.
    /// </summary>
    [Guid("C21687EC-D3E2-479A-AC42-3A30E84B7F92")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IProcessDocumentEventArg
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
        /// Gets the document information.
        /// </summary>
        [DispId(3)]
        IDocumentInfo DocumentInfo { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is read only; otherwise, <c>false</c>.
        /// </value>
        [DispId(4)]
        bool IsReadOnly { get; }
    }
}
