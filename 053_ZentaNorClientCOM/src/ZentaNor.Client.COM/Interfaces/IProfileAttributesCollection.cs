using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Represents a collection of IProfileAttribute exposed as a COM object.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("79BE1ECE-5AA2-4123-8685-57DAAD6B411D")]
    public interface IProfileAttributesCollection : IEnumerable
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
        IProfileAttribute this[int key] { get; set; }
        
        /// <summary>
        /// Adds a profile attribute to the collection.
        /// </summary>
        /// <param name="value">The value.</param>
        [DispId(1)]
        void Add(IProfileAttribute value);

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        [DispId(2)]
        int Count { get; }

        /// <summary>
        /// Removes a profile attribute at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <exception cref="ArgumentOutOfRangeException">index</exception>
        [DispId(3)]
        void Remove(int index);
    }
}
