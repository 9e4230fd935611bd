/*
 * Growable list of per-document import results: callers append results with Add and read them by
 * zero-based index, by Count or by enumeration. The indexer has no setter, so entries cannot be
 * replaced through it. ToString lists each result with its position.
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
    [ComDefaultInterface(typeof(IImportDocumentsResultCollection))]
    [Guid("3ABB2E81-2A3D-46A9-8FCB-B8C60C5EF6D8")]
    [ComVisible(true)]
    [ProgId("ZentaNor.ImportDocumentsResultCollection")]
    public class ImportDocumentsResultCollection : IImportDocumentsResultCollection
    {
        private readonly IList<IImportDocumentResult> importDocumentResults;

        public ImportDocumentsResultCollection()
        {
            importDocumentResults = new List<IImportDocumentResult>();
        }

        public IEnumerator GetEnumerator()
        {
            return importDocumentResults.GetEnumerator();
        }

        public void Add(IImportDocumentResult value)
        {
            importDocumentResults.Add(value);
        }

        public IImportDocumentResult this[int key]
        {
            get { return importDocumentResults[key]; }
        }

        public int Count => importDocumentResults.Count;

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var importRequest in importDocumentResults)
            {
                // IndexOf returns the first matching position, so a result added twice is listed
                // twice with the same index; entries are appended without separators.
                stringBuilder.Append(
                    $"Index: {importDocumentResults?.IndexOf(importRequest)}, Info: {importRequest}");
            }
            return stringBuilder.ToString();
        }
    }
}
