using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Interface that represents a collection of document results.
    /// </summary>
    [Guid("C106E8BB-3573-4BDE-BA9C-08EFF6719AC1")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IImportDocumentsResultCollection2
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
        IImportDocumentResult2 this[int key] { get; }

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
        void Add(IImportDocumentResult2 value);
    }
}
