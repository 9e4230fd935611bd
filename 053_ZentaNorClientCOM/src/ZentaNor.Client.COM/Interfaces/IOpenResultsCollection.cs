using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ZentaNor.Client.COM.Interfaces
{
    /// <summary>
    /// Represents a collection of open results exposed as a COM object.
    /// </summary>
    [Guid("2C771263-9DD2-4D28-92BD-5DC2011B72B3")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IOpenResultsCollection : IEnumerable
    {
        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns></returns>
        [DispId(-4)]
        new IEnumerator GetEnumerator();

        /// <summary>
        /// Gets the property at the specified index.
        /// </summary>
        /// <value>
        /// The property.
        /// </value>
        /// <param name="key">The index.</param>
        /// <returns></returns>
        [DispId(0)]
        IOpenResult this[int key] { get; set; }

        /// <summary>
        /// Gets the operation result.
        /// </summary>
        [DispId(2)]
        int OperationResult { get; }

        /// <summary>
        /// Gets a value indicating whether the result's content is available.
        /// </summary>
        /// <value>
        /// <c>true</c> if the result's content is available; otherwise, <c>false</c>.
        /// </value>
        [DispId(3)]
        bool ResultsReady { get; }

        /// <summary>
        /// Gets the collection count.
        /// </summary>
        [DispId(4)]
        int Count { get; }
        
        /// <summary>
        /// Initializes the collection with open results when available.
        /// </summary>
        /// <param name="operationResult">The operation result.</param>
        /// <param name="openResults">The open results.</param>
        [ComVisible(false)]
        void InitializeCollection(ExtensibilityResult operationResult, IList<IOpenResult> openResults = null);
    }
}
