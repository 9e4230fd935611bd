using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Interface that represents a collection of locations.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("9DB8301B-CADB-4060-85C5-4216EBF393F6")]
    public interface ILocationInfoCollection : IEnumerable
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
        [DispId(0)]
        ILocationInfo this[int key] { get; set; }

        /// <summary>
        /// Adds a specified value to the collection.
        /// </summary>
        /// <param name="value">The value.</param>
        [DispId(1)]
        void Add(ILocationInfo value);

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
        [DispId(3)]
        void Remove(int index);
    }
}
