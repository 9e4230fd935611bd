using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Interface that represents a collection of document request.
    /// </summary>
    [Guid("A6290CE6-5EC2-4533-9A0F-DF52CE52378B")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IImportDocumentsRequestCollection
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
        IImportDocumentRequest this[int key] { get; set; }

        /// <summary>
        /// Adds a specified import document request to the collection.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <exception cref="ArgumentOutOfRangeException">index</exception>
        [DispId(1)]
        void Add(IImportDocumentRequest value);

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
