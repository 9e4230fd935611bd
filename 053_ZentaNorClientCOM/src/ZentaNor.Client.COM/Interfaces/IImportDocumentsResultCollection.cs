using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Interface that represents a collection of document results.
    /// </summary>
    [Guid("457496A9-C0CB-492B-A25A-829405EB40F4")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IImportDocumentsResultCollection
    {
        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns></returns>
        [DispId(-4)]
        IEnumerator GetEnumerator();
        
        /// <summary>
        /// Gets the property at the specified index.
        /// </summary>
        /// <param name="key">The index.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentOutOfRangeException">index</exception>
        [DispId(0)]
        IImportDocumentResult this[int key] { get; }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        [DispId(1)]
        int Count { get; }

        /// <summary>
        /// Adds a specified document result to the collection.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <exception cref="ArgumentOutOfRangeException">index</exception>
        [ComVisible(false)]
        void Add(IImportDocumentResult value);
    }
}
