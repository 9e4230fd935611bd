/*
 * Read-only COM view over a list of attachment descriptions supplied by the caller: COM clients
 * can count, index and enumerate the entries, and ToString joins a description of each. The
 * constructor stores the list reference as given rather than copying it, so later changes the
 * caller makes to that list show through every member.
 */
using ZentaNor.Client.COM.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace ZentaNor.Client.COM.Models
{
    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDocumentAttachmentInfoCollection))]
    [Guid("1A3A94D9-6274-43D3-AE18-E29FAFD68807")]
    [ComVisible(true)]
    [ProgId("ZentaNor.DocumentAttachmentInfoCollection")]
    public class DocumentAttachmentInfoCollection : IDocumentAttachmentInfoCollection, IEnumerable
    {
        private readonly IList<IDocumentAttachmentInfo> documentAttachmentInfoes;

        public DocumentAttachmentInfoCollection(IList<IDocumentAttachmentInfo> documentAttachmentInfoes)
        {
            this.documentAttachmentInfoes = documentAttachmentInfoes;
        }

        public IEnumerator GetEnumerator()
        {
            return documentAttachmentInfoes.GetEnumerator();
        }

        /// <summary>
        /// The index is zero-based, and the wrapped list's own indexer decides what happens for an
        /// index outside 0 to Count minus 1.
        /// </summary>
        public IDocumentAttachmentInfo this[int key]
        {
            get
            {
                return documentAttachmentInfoes[key];
            }
        }

        public int Count
        {
            get
            {
                return documentAttachmentInfoes.Count;
            }
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var documentAttachmentInfo in documentAttachmentInfoes)
            {
                // IndexOf gives the position of the first equal entry, so duplicate entries print
                // the same index; entries are appended with no separator between them.
                stringBuilder.Append($"Index: {documentAttachmentInfoes?.IndexOf(documentAttachmentInfo)}, DocumentAttachmentInfoes: {documentAttachmentInfo}");
            }
            return stringBuilder.ToString();
        }
    }
}
