using System.Collections.Generic;
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IMultiDocumentApplication
    {
        /// <summary>
        /// Open types come as one string, while save types come as a list of DocumentTypeFilterItem
        /// with a separate default.
        /// </summary>
        string SupportedFileTypesForOpen { get; }

        IList<DocumentTypeFilterItem> SupportedFileTypesForSave { get; }

        DocumentTypeFilterItem DefaultSaveFormat { get; }
        
        /// <summary>
        /// Opens new or already existing host application/document
        /// </summary>
        /// <param name="fileName">Full file path to an existing host application's document</param>
        /// <param name="readOnly">Specifies if the document should be opened in read-only mode</param>
        /// <returns>Handle to the open document or null if opening is unsuccessful (e.g. user declines to open a document)</returns>
        IDocument Open(string fileName, bool readOnly);

        /// <summary>
        /// Looks up by local file name and returns the same IDocument type that Open returns.
        /// </summary>
        IDocument GetDocument(string localFileName);
    }
}
