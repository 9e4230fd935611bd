/*
 * Contract for the process that obtains, uploads and checks in documents and manages their
 * attachments. Start and Stop control the process, while State and IsAuthenticationEnabled report
 * on it. Most document operations return OperationResult wrappers rather than plain values.
 */
using ZentaNor.Rest.Client;

using ZentaNor.Client.Common.Models;
using ZentaNor.Client.COM;

namespace ZentaNor.Client.Common.Interfaces
{
    public interface IEchoingProcess
    {
        /// <summary>
        /// Start processing.
        /// </summary>
        void Start();

        /// <summary>
        /// Stop processing.
        /// </summary>
        void Stop(bool enabledAddIn, bool stopImmediately = true);

        /// <summary>
        /// Gets current state of application.
        /// </summary>
        EchoingState State { get; }

        /// <summary>
        /// Defines whether user should provide credentials to access api.
        /// </summary>
        bool IsAuthenticationEnabled { get; }

        /// <summary>
        /// Reports whether any document is currently in an uploading state.
        /// </summary>
        bool HasUploadingStatesDocuments();

        /// <summary>
        /// version is nullable, addToRecents is an optional nullable flag, and handleEntityNotFound
        /// defaults to false.
        /// </summary>
        OperationResult<ObtainDocumentResult> ObtainDocument(string id, int? version, ObtainDocumentMode mode, string description,
                                                             bool? addToRecents = null, bool handleEntityNotFound = false);

        /// <summary>
        /// isEchoingAttachment defaults to false.
        /// </summary>
        OperationResult<ObtainDocumentResult> ObtainDocumentAttachment(StorageItemAttacmentInfo info, bool isEchoingAttachment = false);

        /// <summary>
        /// Checks in the file at the given path and returns an ExtensibilityResult rather than an
        /// OperationResult.
        /// </summary>
        ExtensibilityResult Checkin(string filePath);

        /// <summary>
        /// Uploads one document version, addressed by id and version number.
        /// </summary>
        void Upload(string id, int version);

        /// <summary>
        /// Reports whether an echo exists for the given envelope id and version number.
        /// </summary>
        bool EchoExists(string envelopeId, int versionNumber);

        /// <summary>
        /// Takes a source file plus flags for PDF conversion and document closing, with an optional
        /// version number and attachment folder, and returns a string.
        /// </summary>
        string CreateUniqueAttachment(string documentName, string sourceFileName, bool convertToPdf, bool closeDocument, int? versionNumber = null, string attachmentFolder = null);

        /// <summary>
        /// Creates an unofficial version from a source file and returns its storage item.
        /// </summary>
        OperationResult<StorageItemInfo> CreateUnofficialVersionForAttachment(DocumentInfo documentInfo, string sourceFileName);

        /// <summary>
        /// Takes the attachment file, document name, version and optional folder, and returns a
        /// string.
        /// </summary>
        string RenameAttachment(string attachmentFileName, string documentName, int version, string attachmentFolder = null);

        /// <summary>
        /// Starts uploads for the extensibility client with the given client id.
        /// </summary>
        void StartExtensibilityClientUploads(string clientId);

        /// <summary>
        /// Needs both the original and the new document name, and returns an OperationResult of
        /// bool.
        /// </summary>
        OperationResult<bool> RenameDocument(string id, string originalDocumentName, string newDocumentName);

        /// <summary>
        /// Returns an OperationResult of bool after obtaining and saving the current user's info.
        /// </summary>
        OperationResult<bool> ObtainAndSaveCurrentUserInfo();
    }
}
