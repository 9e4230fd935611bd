/*
 * Contract for the local echoing cache: Start takes a work folder and current user id, after which
 * documents and attachments are obtained into the cache, created there as echo files or
 * attachments, renamed, downloaded or released, and Stop ends it. The cache also exposes its
 * current folder and attachments folder paths.
 */
using ZentaNor.Client.Common.Models;
using ZentaNor.Rest.Client;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IFileCacheManager
    {
        /// <summary>
        /// Create new echoing file either by generating new id for local document or using document id with increased version
        /// </summary>
        /// <param name="info">General information about the document</param>
        /// <param name="state">Location of the document regarding the echofile</param>
        /// <returns>Echoing file info for newly created echoing file</returns>
        DocumentEchoInfo CreateUniqueEchoingFile(DocumentInfo info, EchoingFileState state);

        /// <summary>
        /// initialWarning defaults to None and addToRecents to null, so callers that omit them pass
        /// no warning and leave the recents choice unset.
        /// </summary>
        OperationResult<ObtainDocumentResult> ObtainDocument(DocumentInfo documentInfo, ObtainDocumentMode mode, string description, ObtainDocumentWarning initialWarning = ObtainDocumentWarning.None, bool? addToRecents = null);

        /// <summary>
        /// Attachment counterpart of ObtainDocument; isEchoingAttachment has no default, so every
        /// caller must state it.
        /// </summary>
        OperationResult<ObtainDocumentResult> ObtainDocumentAttachment(StorageItemAttacmentInfo info, bool isEchoingAttachment);

        /// <summary>
        /// Takes a DocumentEchoInfo, such as the one CreateUniqueEchoingFile returns.
        /// </summary>
        void ReleaseDocument(DocumentEchoInfo echoInfo);

        void Start(string workFolder, string currentUserId);

        void Stop();

        string CurrentCacheFolderPath { get; }
        string AttachmentsFolder { get; }

        /// <summary>
        /// Every option is optional: no PDF conversion, no file-name normalization, no version
        /// number and no explicit attachment folder unless passed.
        /// </summary>
        string CreateUniqueAttachmentByNameAndSource(string desiredFileName, string sourceFileName,
            bool convertToPdf = false, bool normalizeFileName = false, int? versionNumber = null, string attachmentFolder = null);

        string DownloadDocument(string localFolderPath, DocumentInfo documentInfo, bool addToRecents);

        OperationResult<StorageItemInfo> CreateUnofficialVersionBySource(DocumentInfo documentInfo, string sourceFileName, string description);

        /// <summary>
        /// attachmentFolder defaults to null here too, matching
        /// CreateUniqueAttachmentByNameAndSource.
        /// </summary>
        string RenameAttachment(string attachmentFileName, string documentName, int version, string attachmentFolder = null);

        string CreateUniqueFolderInAttachmentsFolder();

        string CreateZipArchive(System.Collections.Generic.List<string> files, string archiveName);

        int GetMaxAllowedAttachmentNameLength();

        DocumentAttachmentEchoInfo RegisterUniqueDocumentAttachment(string documentId, string attachmentName, string attachmentExtension, string description, string type,
            EchoingFileState attachmentState);

        /// <summary>
        /// forceRelease defaults to false, so only callers that pass true request a forced release.
        /// </summary>
        void ReleaseDocumentAttachment(DocumentAttachmentEchoInfo documentAttachment, bool forceRelease = false);
    }
}
