using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Interface that represents a collection of document request.
    /// </summary>
    [Guid("4A7B79F2-A9A4-4BE5-8147-824BECD7BF28")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IImportDocumentsRequestCollection2
    {
        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns></returns>
        [DispId(-4)]
        IEnumerator GetEnumerator();
        
        /// <summary>
        /// Gets or sets the property at the specified index.
        /// </summary>
        /// <value>
        /// The property.
        /// </value>
        /// <param name="key">The index.</param>
        /// <returns></returns>
        /// <exception cref="ArgumentOutOfRangeException">index</exception>
        [DispId(0)]
        IImportDocumentRequest2 this[int key] { get; set; }

        /// <summary>
        /// Adds a specified import document request to the collection.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <exception cref="ArgumentOutOfRangeException">index</exception>
        [DispId(1)]
        void Add(IImportDocumentRequest2 value);

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        [DispId(2)]
        int Count { get; }

        /// <summary>
        /// Removes a document request at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <exception cref="ArgumentOutOfRangeException">index</exception>
        [DispId(3)]
        void Remove(int index);        
    }
}
