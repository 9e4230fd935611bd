/*
 * Contract for the stored local document lists: the current list, every list by key, looking up
 * documents, building document and attachment keys, and saving.
 */
using System.Collections.Concurrent;
using ZentaNor.NdClick.Contracts.Models;

namespace ZentaNor.NdClick.Contracts.Interfaces
{
    public interface IDocumentManager
    {
        void InitLocalDocumentList();

        LocalDocumentList GetCurrentDocumentList();

        ConcurrentDictionary<string, LocalDocument> GetDocumentsFromCurrentDocumentList();

        LocalDocument GetDocumentFromCurrentDocumentList(string doc, int docNum, int verNum, string attachmentId = null);

        string CreateDocumentKey(string doc, int docNum, int verNum);

        string CreateAttachmentKey(string doc, int docNum, int verNum, string attachmentId);

        ConcurrentDictionary<string, LocalDocumentList> GetAllLists();

        /// <summary>
        /// Echo cleanup edits the dictionaries returned by GetAllLists in place and then calls
        /// this.
        /// </summary>
        void Save();
    }
}
