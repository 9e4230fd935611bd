using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Interface that represent the result of an import document request.
    /// </summary>
    [Guid("5F782F0F-959D-410D-B215-B2A2454D361C")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IImportDocumentResult
    {
        /// <summary>
        /// Gets the result of the import document request.
        /// </summary>
        /// <value>
        /// The result of the import document request.
        /// </value>
        [DispId(1)]
        int Result { get; }

        /// <summary>
        /// Gets the name of the local file.
        /// </summary>
        /// <value>
        /// The name of the local file.
        /// </value>
        [DispId(2)]
        string LocalFileName { get; }
        
        /// <summary>
        /// Gets the import request.
        /// </summary>
        /// <value>
        /// The import request.
        /// </value>
        [DispId(3)]
        IImportDocumentRequest ImportRequest { get; }
    }
}
