/*
 * Contract for work on single local documents: checking whether a file is open or needs uploading,
 * creating local entries, setting attachment information, validating extensions and opening files.
 */
using ZentaNor.NdClick.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.NdClick.Contracts.Interfaces
{
    public interface IDocumentFunctions
    {
        /// <summary>
        /// Echo cleanup skips any file for which this answers true.
        /// </summary>
        bool FileIsOpen(string fileName);

        LocalDocument CreateNewLocalDocument(LocalDocumentList localDocList, string documentId, int version, DocumentModel info, bool isAttachment = false);

        DocumentModel SetAttachmentInfo(DocumentModel info, string documentId, int documentNum, int version, string attachmentId);

        bool ValidFileExtension(string extension, string documentId);

        bool NeedsUpload(LocalDocument localDocument);

        void OpenLocalFile(LocalDocument localDocument, int openMode, bool useShellExecute = true);
    }
}
