/*
 * Growable, editable list of import requests exposed to COM: clients start with an empty
 * collection, then add, replace or remove requests by zero-based index and enumerate them.
 * ToString lists every request with its position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IImportDocumentsRequestCollection))]
    [Guid("BA559653-2DD3-41A8-BFE1-B9824F007C60")]
    [ComVisible(true)]
    [ProgId("ZentaNor.ImportDocumentsRequestCollection")]
    public class ImportDocumentsRequestCollection : IImportDocumentsRequestCollection
    {
        private readonly IList<IImportDocumentRequest> importDocumentRequests;

        public ImportDocumentsRequestCollection()
        {
            importDocumentRequests = new List<IImportDocumentRequest>();
        }

        public IEnumerator GetEnumerator()
        {
            return importDocumentRequests.GetEnumerator();
        }

        public IImportDocumentRequest this[int key]
        {
            get { return importDocumentRequests[key]; }
            // Replacing an entry requires the index to exist already; the setter does not extend
            // the list, and List<T> throws for an out-of-range index.
            set { importDocumentRequests[key] = value; }
        }

        public void Add(IImportDocumentRequest value)
        {
            importDocumentRequests.Add(value);
        }

        public int Count => importDocumentRequests.Count;

        public void Remove(int index)
        {
            // Later requests shift down by one, so removing index 0 from three items moves the old
            // indexes 1 and 2 to 0 and 1.
            importDocumentRequests.RemoveAt(index);
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (IImportDocumentRequest request in importDocumentRequests)
            {
                stringBuilder.Append(
                    $"Index: {importDocumentRequests?.IndexOf(request)}, Info: {request}");
            }
            return stringBuilder.ToString();
        }
    }
}
