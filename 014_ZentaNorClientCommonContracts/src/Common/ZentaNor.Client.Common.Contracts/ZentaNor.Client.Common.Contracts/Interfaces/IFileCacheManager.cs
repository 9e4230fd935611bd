using System.Threading;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Rest.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces;

public interface IFileCacheManager
{
    /// <summary>
    /// The returned DocumentEchoInfo is the type that ReleaseDocument and
    /// INdDocumentsBackupManager.BackupFileIfHasNotUploadedChanges take.
    /// </summary>
    DocumentEchoInfo CreateUniqueEchoingFile(DocumentInfo info, EchoingFileState state, bool markAsLockedByIndependentProcess = false);

    /// <summary>
    /// Creates unique Echoing Filename for documentAttachment and with EchoingFileState
    /// It copies source file with filename to this location.
    /// </summary>
    /// <param name="desiredFileName">fileName without extension</param>
    /// <param name="sourceFileName">full path file, from which it copies to attachments folder</param>
    /// <param name="normalizeFileName">
    /// if true, try to normalize space characters for filename with extension.
    /// space characters are characters that are not visualized as <c>' '</c> among unicode characters
    /// </param>
    /// <returns>path of created file in the attachment folder</returns>
    string CreateUniqueAttachmentByNameAndSource(string desiredFileName, string sourceFileName, bool convertToPdf = false, string versionLabel = null,
        string attachmentFolder = null, bool isPdfA = true, bool preserveMarkup = false, bool normalizeFileName = false);

    /// <summary>
    /// addToRecents is a nullable bool, so null is a third state separate from false and must not
    /// be coerced to false.
    /// </summary>
    OperationResult<ObtainDocumentResult> ObtainDocument(DocumentInfo documentInfo, ObtainDocumentMode mode,
        ObtainProcessInitializedPlace obtainProcessInitializedPlace,
        OpenAsNewVersionInfo openAsNewVersionInfo, ObtainDocumentWarning initialWarning = ObtainDocumentWarning.None, bool? addToRecents = null,
        bool isObtainingFormIndependentProcess = false, bool isPrintRequest = false);

    /// <summary>
    /// The offline variants return OfflineObtainDocumentResult rather than ObtainDocumentResult.
    /// Here the document is named by id and an optional version instead of a DocumentInfo.
    /// </summary>
    OperationResult<OfflineObtainDocumentResult> ObtainDocumentOffline(string documentId, int? documentVersion, ObtainDocumentMode mode,
        ObtainDocumentWarning initialWarning = ObtainDocumentWarning.None, bool isPrintRequest = false);

    OperationResult<ObtainDocumentResult> ObtainDocumentAttachment(StorageItemAttacmentInfo info, bool isEchoingAttachment);

    OperationResult<OfflineObtainDocumentResult> ObtainDocumentAttachmentOffline(StorageItemAttacmentInfo info);

    /// <summary>
    /// Takes the same forceRemove and forceEchoRecordRemove pair as
    /// IFolderWithTrackedDocumentsCleaner.RemoveDocument, and both default to false.
    /// </summary>
    void ReleaseDocument(DocumentEchoInfo echoInfo, bool forceRemove = false, bool forceEchoRecordRemove = false);

    /// <param name="workFolder">Create folder inside this folder</param>
    void Start(string workFolder, string currentUserId);

    /// <summary>
    /// Start and Stop have the same signatures as in INdDocumentsBackupManager.
    /// </summary>
    void Stop();

    string CurrentCacheFolderPath { get; }

    string AttachmentsFolder { get; }

    /// <summary>
    /// addToRecents is nullable here as well, with null distinct from false.
    /// </summary>
    OperationResult<string> DownloadDocument(string localFolderPath, DocumentInfo documentInfo,
        bool? addToRecents = null);

    OperationResult<StorageItemInfo> CreateUnofficialVersionBySource(DocumentInfo documentInfo, string sourceFileName,
        string description);

    /// <summary>
    /// Like CreateUniqueAttachmentByNameAndSource, takes an optional attachmentFolder and a
    /// normalizeFileName flag that is off by default.
    /// </summary>
    string RenameAttachment(string attachmentFileName, string documentName, string versionLabel,
        string attachmentFolder = null, bool normalizeFileName = false);

    string CreateUniqueFolderInAttachmentsFolder();

    string CreateZipArchive(System.Collections.Generic.List<string> files, string archiveName);

    /// <summary>
    /// Returns an int of the same type as the maxAllowedNameLength argument of
    /// IFileNameValidator.ValidateAttachmentFileName.
    /// </summary>
    int GetMaxAllowedAttachmentNameLength();

    /// <summary>
    /// attachmentCreationDate is nullable, so implementations must accept a missing creation date.
    /// </summary>
    DocumentAttachmentEchoInfo RegisterUniqueDocumentAttachment(string documentId, string attachmentName, string attachmentExtension,
                                                                string description, string type, System.DateTime? attachmentCreationDate, EchoingFileState attachmentState);

    void ReleaseDocumentAttachment(DocumentAttachmentEchoInfo documentAttachment, bool forceRelease = false);

    /// <summary>
    /// The default token is CancellationToken.None, which can never be cancelled. Callers that pass
    /// nothing cannot stop the download.
    /// </summary>
    OperationResult<string> DownloadPredictedDocument(LocalCachedDocumentInfo itemToDownload, CancellationToken cancellationToken = default(CancellationToken));
}
