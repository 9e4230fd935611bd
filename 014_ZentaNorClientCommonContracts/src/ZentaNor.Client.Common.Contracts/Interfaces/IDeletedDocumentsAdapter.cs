/*
 * A list of file names with add, remove and contains calls; GetAllDocuments takes an optional
 * folder path.
 */
using System.Collections.Generic;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IDeletedDocumentsAdapter
    {
        List<string> GetAllDocuments(string folderPath = null);
        void RemoveDocument(string fileName);
        void AddDocument(string fileName);
        bool ContainDocument(string fileName);
    }
}
