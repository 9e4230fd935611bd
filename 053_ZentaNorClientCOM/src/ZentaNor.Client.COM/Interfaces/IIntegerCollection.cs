using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Interface that represents a collection of Integer values.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("22CB4FB4-7684-4E1B-BC6C-D1ED48FDB5FD")]
    public interface IIntegerCollection : IEnumerable
    {
        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns></returns>
        [DispId(-4)]
        new IEnumerator GetEnumerator();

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
        int this[int key] { get; set; }

        /// <summary>
        /// Adds a specified value to the collection.
        /// </summary>
        /// <param name="value">The value.</param>
        [DispId(1)]
        void Add(int value);

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        [DispId(2)]
        int Count { get; }

        /// <summary>
        /// Removes a value at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <exception cref="ArgumentOutOfRangeException">index</exception>
        [DispId(3)]
        void RemoveAt(int index);

        /// <summary>
        /// Removes the specified value.
        /// </summary>
        /// <param name="obj">The value.</param>
        [DispId(4)]
        void Remove(int obj);
    }
}
