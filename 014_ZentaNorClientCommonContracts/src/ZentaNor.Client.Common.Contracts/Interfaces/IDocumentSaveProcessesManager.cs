/*
 * Runs save, save-as and save-copy operations on an IDocument, and answers per file name whether
 * its content can be saved and whether a save operation exists.
 */
using System.Collections.Generic;

using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IDocumentSaveProcessesManager
    {
        List<string> renviDexDocumentSaveOperations { get; }

        void ExecuteSaveOperation(IDocument document);

        /// <summary>
        /// Takes the same file name, format and bookmark arguments as IDocument.SaveAs.
        /// </summary>
        void ExecuteSaveAsOperation(IDocument document, string fileName, DocumentTypeFilterItem fileFormat, BookmarksType? bookmarksType);

        void ExecuteSaveCopyOperation(IDocument document, string fileName);

        bool CheckDocumentContentCanBeSaved(string fileName);

        bool CheckHasSaveOperation(string fileName);
    }
}
