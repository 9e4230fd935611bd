/*
 * Collects the per-item results of an open operation on documents or attachments and tells COM
 * callers when the whole batch is finished. The collection starts empty. InitializeCollection
 * swaps in the item list, records the overall outcome and then sets a flag under a lock.
 * ResultsReady reads that flag under the same lock and also requires every item's own ResultReady,
 * so the items decide when the batch counts as ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IOpenDocumentOrAttachmentResultsCollection))]
    [Guid("A045695F-3435-45DE-A410-0AD45D44102C")]
    [ProgId("ZentaNor.OpenDocumentOrAttachmentResultsCollection")]
    public class OpenDocumentOrAttachmentResultsCollection : IOpenDocumentOrAttachmentResultsCollection, IEnumerable
    {
        /// <summary>
        /// Replaced wholesale by InitializeCollection; the constructor's empty list stays only if
        /// that call passes null.
        /// </summary>
        private IList<IOpenDocumentOrAttachmentResult> openDocumentOrAttachmentResults;
        private bool isCollectionInitialized;
        /// <summary>
        /// Guards isCollectionInitialized between InitializeCollection and ResultsReady.
        /// </summary>
        private readonly object initializationLocker = new object();

        public OpenDocumentOrAttachmentResultsCollection()
        {
            openDocumentOrAttachmentResults = new List<IOpenDocumentOrAttachmentResult>();
        }

        public int OperationResult { get; private set; }

        public bool ResultsReady
        {
            get
            {
                lock (initializationLocker)
                {
                    // Example: after initialization with three items of which two are ready, this
                    // is false; with an empty list it is true, since All on no items returns true.
                    return isCollectionInitialized && openDocumentOrAttachmentResults.All(i => i.ResultReady);
                }
            }
        }

        #region Implementation of IEnumerable

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator GetEnumerator()
        {
            return openDocumentOrAttachmentResults.GetEnumerator();
        }

        #endregion

        #region Implementation of IOpenDocumentOrAttachmentResultsCollection

        /// <summary>
        /// Gets the number of elements contained in the collection.
        /// </summary>
        public int Count => openDocumentOrAttachmentResults.Count;

        /// <summary>
        /// Gets element.
        /// </summary>
        /// <param name="key">Key.</param>
        public IOpenDocumentOrAttachmentResult this[int key]
        {
            set => openDocumentOrAttachmentResults[key] = value;
            get => openDocumentOrAttachmentResults[key];
        }

        /// <summary>
        /// Initializes the collection.
        /// </summary>
        /// <param name="operationResult">Operation result.</param>
        /// <param name="openDocumentOrAttachmentResults">Collection of the open results.</param>
        public void InitializeCollection(
            ExtensibilityResult operationResult,
            IList<IOpenDocumentOrAttachmentResult> openDocumentOrAttachmentResults)
        {
            if (openDocumentOrAttachmentResults != null)
            {
                // The caller's list is kept by reference, so later changes the caller makes to it
                // show through this collection.
                this.openDocumentOrAttachmentResults = openDocumentOrAttachmentResults;
            }

            this.OperationResult = (int)operationResult;

            lock (initializationLocker)
            {
                // Set last, after the list and OperationResult are assigned.
                isCollectionInitialized = true;
            }
        }

        #endregion

        public override string ToString()
        {
            string result = string.Empty;

            foreach (var attrubute in openDocumentOrAttachmentResults)
            {
                // IndexOf finds the first equal element, so a duplicated item reports the same
                // index each time.
                result = $"{result}Index: {openDocumentOrAttachmentResults?.IndexOf(attrubute)}, ProfileAttribute: {attrubute}";
            }

            return result;
        }
    }
}
