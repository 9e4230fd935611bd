/*
 * Groups the open results of one operation for COM callers and reports when all are complete.
 * InitializeCollection replaces the list (a null argument keeps the current one), stores the
 * overall outcome and then raises a flag under a lock. ResultsReady reads the flag under the same
 * lock and also requires each item's ResultReady.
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
    [ComDefaultInterface(typeof(IOpenResultsCollection))]
    [Guid("76D5A361-3AE7-4E2D-8973-56D2943A8D3D")]
    [ProgId("ZentaNor.OpenResultsCollection")]
    public class OpenResultsCollection : IOpenResultsCollection, IEnumerable
    {
        private IList<IOpenResult> openResults;
        private bool isCollectionInitialized;
        private readonly object initializationLocker = new object();

        public OpenResultsCollection()
        {
            this.openResults = new List<IOpenResult>();
        }

        public int OperationResult { get; private set; }

        public int Count => this.openResults.Count;

        public bool ResultsReady
        {
            get
            {
                lock (initializationLocker)
                {
                    // Before InitializeCollection this is false whatever the items say; after it,
                    // an empty list gives true.
                    return isCollectionInitialized && this.openResults.All(i => i.ResultReady);
                }
            }
        }

        /// <summary>
        /// Gets element.
        /// </summary>
        /// <param name="key">Key.</param>
        public IOpenResult this[int key]
        {
            set => this.openResults[key] = value;
            get => this.openResults[key];
        }

        public void InitializeCollection(ExtensibilityResult operationResult, IList<IOpenResult> openResults)
        {
            if (openResults != null)
            {
                // The list is adopted by reference, not copied.
                this.openResults = openResults;
            }

            OperationResult = (int)operationResult;

            lock (initializationLocker)
            {
                // Set after the list and outcome are stored.
                isCollectionInitialized = true;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return this.openResults.GetEnumerator();
        }
    }
}
