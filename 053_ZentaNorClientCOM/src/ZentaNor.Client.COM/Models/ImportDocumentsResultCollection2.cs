/*
 * Collection of per-document import results that grows only through Add. Callers read it by index,
 * Count or enumeration, and ToString lists every entry with its position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{
    [Guid("88D2E18E-4353-4737-AC04-29A11CD73806")]
    [ProgId("ZentaNor.ImportDocumentsResultCollection2")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IImportDocumentsResultCollection2))]
    [ComVisible(true)]
    [Serializable]
    public class ImportDocumentsResultCollection2 : IImportDocumentsResultCollection2
    {
        /// <summary>
        /// Readonly backing list created in the constructor, so the indexer and the enumerator
        /// never work on a null list.
        /// </summary>
        private readonly IList<IImportDocumentResult2> importDocumentResults;

        public ImportDocumentsResultCollection2()
        {
            importDocumentResults = new List<IImportDocumentResult2>();
        }

        public IEnumerator GetEnumerator()
        {
            return importDocumentResults.GetEnumerator();
        }
        
        public void Add(IImportDocumentResult2 value)
        {
            importDocumentResults.Add(value);
        }

        public IImportDocumentResult2 this[int key]
        {
            get { return importDocumentResults[key]; }
        }

        public int Count
        {
            get { return importDocumentResults.Count; }
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            foreach (var item in importDocumentResults)
            {
                // IndexOf finds the first equal entry, so a result object added twice shows the
                // lower index both times. Entries are joined with no separator.
                builder.Append($"Index: {importDocumentResults?.IndexOf(item)}, Info: {item}");
            }
            return builder.ToString();
        }
    }
}
