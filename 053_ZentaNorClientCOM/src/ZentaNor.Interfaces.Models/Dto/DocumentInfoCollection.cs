using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    /// <summary>
    /// COM callers get no setter, Add or Remove here. The wrapped list is still the caller's own
    /// and is not copied, so changes to it show through.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDocumentInfoCollection))]
    [Guid("2B38949D-5C3B-4A42-A876-37B30A436A25")]
    [ProgId("ZentaNor.NdDocumentsCollection")]
    public class DocumentInfoCollection : IDocumentInfoCollection, IEnumerable
    {
        private readonly IList<IDocumentInfo> documentInfoes;

        public DocumentInfoCollection(IList<IDocumentInfo> documentInfoes)
        {
            // No null check: a null list makes Count, indexing, enumeration and ToString throw.
            this.documentInfoes = documentInfoes;
        }

        #region Implementation of IEnumerable

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator GetEnumerator()
        {
            return documentInfoes.GetEnumerator();
        }

        #endregion

        #region Implementation of IDocumentInfoCollection

        /// <summary>
        /// Gets object pointed by key.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <returns>Object value.</returns>
        public IDocumentInfo this[int key] => documentInfoes[key];

        /// <summary>
        /// Gets the number of elements contained in the collection.
        /// </summary>
        public int Count => documentInfoes.Count;

        #endregion

        public override string ToString()
        {
            string result = string.Empty;

            foreach (var attrubute in documentInfoes)
            {
                // Entries are joined with no separator between them.
                result = $"{result}Index: {documentInfoes?.IndexOf(attrubute)}, DocumentInfoes: {attrubute}";
            }

            return result;
        }
    }
}
