using System;
using System.Collections;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Models;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Represents a collection of NdProfileAttribute exposed as a COM object.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("F1113037-77CA-4EFA-B583-891DBAA9F703")]
    public interface INdProfileAttributesCollection : IEnumerable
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
        NdProfileAttribute this[int key] { get; set; }

        /// <summary>
        /// Adds a specified value to the collection.
        /// </summary>
        /// <param name="value">The value.</param>
        [DispId(1)]
        void Add(NdProfileAttribute value);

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
        void Remove(int index);
    }
}
