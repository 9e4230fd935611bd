/*
 * Collection of per-document new-version upload results that grows only through Add. Callers read
 * entries by index, Count or enumeration, and nothing here removes or replaces an entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{

    [Guid("4E6CA0AF-9B97-4D8A-AD97-08D5300A95DC")]
    [ProgId("ZentaNor.DocumentsNewVersionUploadResultCollection")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDocumentsNewVersionUploadResultCollection))]
    [ComVisible(true)]
    [Serializable]
    public class DocumentsNewVersionUploadResultCollection : IDocumentsNewVersionUploadResultCollection
    {
        /// <summary>
        /// The backing list is created in the constructor. The readonly field keeps the list object
        /// fixed while its contents grow.
        /// </summary>
        private readonly IList<IDocumentNewVersionUploadResult> documentsNewVersionUploadResults;

        public DocumentsNewVersionUploadResultCollection()
        {
            documentsNewVersionUploadResults = new List<IDocumentNewVersionUploadResult>();
        }

        public IEnumerator GetEnumerator()
        {
            return documentsNewVersionUploadResults.GetEnumerator();
        }

        public void Add(IDocumentNewVersionUploadResult value)
        {
            documentsNewVersionUploadResults.Add(value);
        }

        public IDocumentNewVersionUploadResult this[int key]
        {
            // Get-only indexer; an index outside 0..Count-1 throws ArgumentOutOfRangeException
            // from the underlying List.
            get { return documentsNewVersionUploadResults[key]; }
        }

        public int Count
        {
            get { return documentsNewVersionUploadResults.Count; }
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            foreach (var item in documentsNewVersionUploadResults)
            {
                // Each item adds "Index: i, Info: text" with no separator, so two items a and b
                // read "Index: 0, Info: aIndex: 1, Info: b".
                builder.Append($"Index: {documentsNewVersionUploadResults?.IndexOf(item)}, Info: {item}");
            }
            return builder.ToString();
        }
    }
}
