/*
 * COM-visible list of import requests backed by a private List. Add appends, the indexer reads or
 * replaces a slot, Remove deletes by position, and enumeration walks the items in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Guid("D8C14C7D-8387-40B2-B75E-38A4F8E64A39")]
    [ProgId("ZentaNor.ImportDocumentsRequestCollection2")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IImportDocumentsRequestCollection2))]
    [ComVisible(true)]
    [Serializable]
    public class ImportDocumentsRequestCollection2 : IImportDocumentsRequestCollection2
    {
        private readonly IList<IImportDocumentRequest2> importDocumentRequests;

        public ImportDocumentsRequestCollection2()
        {
            importDocumentRequests = new List<IImportDocumentRequest2>();
        }

        public IEnumerator GetEnumerator()
        {
            return importDocumentRequests.GetEnumerator();
        }

        public IImportDocumentRequest2 this[int key]
        {
            get { return importDocumentRequests[key]; }
            // Replacing needs an existing index; a position at or beyond Count throws
            // ArgumentOutOfRangeException rather than extending the list.
            set { importDocumentRequests[key] = value; }
        }

        public void Add(IImportDocumentRequest2 value)
        {
            importDocumentRequests.Add(value);
        }

        public int Count
        {
            get { return importDocumentRequests.Count; }
        }

        public void Remove(int index)
        {
            // Removes by position, not by value, and later items shift down: removing index 0 from
            // three requests moves the old entries 1 and 2 to 0 and 1.
            importDocumentRequests.RemoveAt(index);
        }
        public override string ToString()
        {
            var builder = new StringBuilder();
            foreach (var item in importDocumentRequests)
            {
                builder.Append($"Index: {importDocumentRequests?.IndexOf(item)}, Info: {item}");
            }
            return builder.ToString();
        }
    }
}
