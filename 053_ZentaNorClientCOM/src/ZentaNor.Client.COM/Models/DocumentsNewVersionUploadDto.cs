/*
 * List wrapper exposed to COM that holds the per-document requests for uploading new versions.
 * Callers build it with Add, index into it, remove by position and enumerate it, and each of these
 * operations goes to one private List.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using ZentaNor.Client.COM.Interfaces;

namespace ZentaNor.Client.COM.Models
{

    [Guid("B5CB6AB6-616C-44A2-B2F4-F73B9F3C7046")]
    [ProgId("ZentaNor.DocumentsNewVersionUploadDto")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IDocumentsNewVersionUploadDto))]
    [ComVisible(true)]
    [Serializable]
    public class DocumentsNewVersionUploadDto : IDocumentsNewVersionUploadDto
    {
        /// <summary>
        /// Created once in the constructor and never reassigned, so Count, the indexer and the
        /// enumerator see the same list.
        /// </summary>
        private readonly IList<IDocumentNewVersionUploadDto> documentsNewVersionUploadDto;

        public DocumentsNewVersionUploadDto()
        {
            documentsNewVersionUploadDto = new List<IDocumentNewVersionUploadDto>();
        }

        public IEnumerator GetEnumerator()
        {
          return documentsNewVersionUploadDto.GetEnumerator();
        }

        public IDocumentNewVersionUploadDto this[int key]
        {
            get { return documentsNewVersionUploadDto[key]; }
            // The setter can only replace an existing slot; an index outside 0..Count-1 throws
            // ArgumentOutOfRangeException instead of growing the list.
            set { documentsNewVersionUploadDto[key] = value; }
        }

        public void Add(IDocumentNewVersionUploadDto value)
        {
            documentsNewVersionUploadDto.Add(value);
        }

        public int Count
        {
            get { return documentsNewVersionUploadDto.Count; }
        }

        public void Remove(int index)
        {
            documentsNewVersionUploadDto.RemoveAt(index);
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            foreach (var item in documentsNewVersionUploadDto)
            {
                // IndexOf returns the first equal entry, so the same object added twice prints the
                // lower index both times. Entries are appended with no separator between them.
                builder.Append($"Index: {documentsNewVersionUploadDto?.IndexOf(item)}, Info: {item}");
            }
            return builder.ToString();
        }
    }
}
