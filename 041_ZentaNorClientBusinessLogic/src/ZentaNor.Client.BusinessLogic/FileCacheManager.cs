/*
 * Keeps the signed-in user's local copies of documents and attachments, and the database records
 * that track them. Start must run first: it sets the user id and the cache and attachments folders
 * that every other method uses, and it starts both folder cleaners under one shared cancellation
 * source, which Stop cancels. Obtaining a document can first create a new server version, then
 * checks it out, then either hands back an existing local copy or downloads into a unique file
 * name and records its state and write time. Every new local path comes from GetUniqueFileName,
 * which skips names already used on disk or in either database table. Every download goes through
 * Download, which deletes the file when the read fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.PdfConversion;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.ObtainDocument;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using FileNameNormalization = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameNormalization;

namespace ZentaNor.Client.BusinessLogic
{
    /// <summary>
    /// The echo of the signed-in user: the local copies of documents (checked out or read only, downloaded under the file name
    /// format of the settings and recorded in the local database), the attachments folder beside them, and the folder
    /// cleaners that keep both to the echo retention.
    /// </summary>
    public class FileCacheManager : IFileCacheManager
    {
        /// <summary>
        /// Subfolder of the work folder for attachments. Start creates it, and random
        /// per-attachment folders are made inside it.
        /// </summary>
        private const string AttachmentsFolderName = "attachments";
        /// <summary>
        /// Subfolder of the cache folder. DownloadPredictedDocument creates it on first use, not
        /// Start.
        /// </summary>
        private const string PredictedDocumentsFolderName = "predicted";

        private readonly IZentaNorAdapter zentaNorAdapter;
        private readonly IEchoingDataAdapter dataAdapter;
        private readonly IEchoingAttachmentsDataAdapter attachmentsDataAdapter;
        private readonly ICheckoutManager checkoutManager;
        private readonly IFileInfoHelper fileInfoHelper;
        private readonly IPdfConverter pdfConverter;
        private readonly IRandomNamesGenerator randomNamesGenerator;
        private readonly FileNameFormatTemplateHelper fileNameFormatTemplateHelper;
        /// <summary>
        /// Cleaners that keep the cache folder and the attachments folder to the retention rules.
        /// Start starts them, Stop stops them, and the Release methods hand records to them for
        /// removal.
        /// </summary>
        private readonly IFolderWithTrackedDocumentsCleaner<DocumentEchoInfo> echoFolderCleaner;
        private readonly IFolderWithTrackedDocumentsCleaner<DocumentAttachmentEchoInfo> attachmentsFolderCleaner;

        /// <summary>
        /// Set by Start. It keys every database read and write, so methods called before Start work
        /// with a null user id.
        /// </summary>
        private string userId;
        /// <summary>
        /// One source shared by both cleaners, so a single Cancel in Stop reaches both. Start
        /// creates it and Stop disposes it.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        public FileCacheManager(
            IZentaNorAdapter zentaNorAdapter,
            IEchoingDataAdapter dataAdapter,
            IEchoingAttachmentsDataAdapter attachmentsDataAdapter,
            ICheckoutManager checkoutManager,
            IFileInfoHelper fileInfoHelper,
            IPdfConverter pdfConverter,
            IRandomNamesGenerator randomNamesGenerator,
            FileNameFormatTemplateHelper fileNameFormatTemplateHelper,
            IFolderWithTrackedDocumentsCleaner<DocumentEchoInfo> echoFolderCleaner,
            IFolderWithTrackedDocumentsCleaner<DocumentAttachmentEchoInfo> attachmentsFolderCleaner)
        {
            this.zentaNorAdapter = zentaNorAdapter;
            this.dataAdapter = dataAdapter;
            this.attachmentsDataAdapter = attachmentsDataAdapter;
            this.checkoutManager = checkoutManager;
            this.fileInfoHelper = fileInfoHelper;
            this.pdfConverter = pdfConverter;
            this.randomNamesGenerator = randomNamesGenerator;
            this.fileNameFormatTemplateHelper = fileNameFormatTemplateHelper;
            this.echoFolderCleaner = echoFolderCleaner;
            this.attachmentsFolderCleaner = attachmentsFolderCleaner;
        }

        /// <summary>
        /// Set by Start to the work folder, which is created if it does not exist.
        /// </summary>
        public string CurrentCacheFolderPath { get; private set; }

        public string AttachmentsFolder { get; private set; }

        /// <summary>
        /// Must run before any other method. The folders, the user id and the cleaners all depend
        /// on it.
        /// </summary>
        public void Start(string workFolder, string currentUserId)
        {
            userId = currentUserId;
            CurrentCacheFolderPath = FileSystemPathsProvider.CreateDirectoryIfNotExist(workFolder);
            AttachmentsFolder = FileSystemPathsProvider.CreateDirectoryIfNotExist(workFolder, AttachmentsFolderName);

            // A new source on each Start, because Stop disposes and clears the previous one.
            cancellationTokenSource = new CancellationTokenSource();
            echoFolderCleaner.Start(CurrentCacheFolderPath, currentUserId, cancellationTokenSource.Token);
            attachmentsFolderCleaner.Start(AttachmentsFolder, currentUserId, cancellationTokenSource.Token);
        }

        /// <summary>
        /// Cancels before stopping the cleaners so that work already running sees the cancellation.
        /// The null checks let Stop run before Start or twice.
        /// </summary>
        public void Stop()
        {
            cancellationTokenSource?.Cancel();
            echoFolderCleaner.Stop();
            attachmentsFolderCleaner.Stop();
            cancellationTokenSource?.Dispose();
            cancellationTokenSource = null;
        }

        /// <summary>
        /// Reserves a unique name in the cache folder from the settings' file name template and
        /// saves the record with the given state. No file is written here; Download fills the file
        /// later.
        /// </summary>
        public DocumentEchoInfo CreateUniqueEchoingFile(DocumentInfo info, EchoingFileState state, bool markAsLockedByIndependentProcess = false)
        {
            var localFileName = GetUniqueFileName(index => FileNameNormalization.GetFullLocalFileName(
                fileNameFormatTemplateHelper.GetFileNameTemplate(), CurrentCacheFolderPath, info, index));

            return dataAdapter.Save(userId, localFileName, info, state, null, markAsLockedByIndependentProcess);
        }

        /// <summary>
        /// For create-new-version modes, the new server version is created first and its number and
        /// label are written into the caller's DocumentInfo. Obtaining then works on that version.
        /// A null addToRecents counts as true.
        /// </summary>
        public OperationResult<ObtainDocumentResult> ObtainDocument(DocumentInfo documentInfo, ObtainDocumentMode mode,
            ObtainProcessInitializedPlace obtainProcessInitializedPlace,
            OpenAsNewVersionInfo openAsNewVersionInfo, ObtainDocumentWarning initialWarning = ObtainDocumentWarning.None, bool? addToRecents = null,
            bool isObtainingFormIndependentProcess = false, bool isPrintRequest = false)
        {
            var addToRecent = addToRecents ?? true;
            var versionResult = mode.IsCreateNewVersionObtainMode()
                ? zentaNorAdapter.CreateDocumentVersion(documentInfo.Id, documentInfo.Version, documentInfo.Extension, openAsNewVersionInfo?.VersionDescription,
                        openAsNewVersionInfo?.VersionName, openAsNewVersionInfo?.IsOfficial ?? false, openAsNewVersionInfo?.IsSubVersion ?? false, CheckOutState.Unedited, false, addToRecent)
                    .ContinueWith(newVersion =>
                    {
                        // This mutates the object the caller passed in, so the caller sees the new
                        // version after the call.
                        documentInfo.Version = newVersion.Version;
                        documentInfo.VersionLabel = newVersion.VersionLabel;
                        return documentInfo;
                    })
                : OperationResult.Successful(documentInfo);

            return versionResult.ContinueWith(info => ObtainVersion(info, mode, initialWarning, addToRecent, isObtainingFormIndependentProcess, isPrintRequest));
        }

        /// <summary>
        /// Works only from local records, with no server call. The newest version whose file still
        /// exists wins. Example: records for versions 2 and 3, where the version 3 file was
        /// deleted, return version 2. With documentVersion set, only that version is considered.
        /// </summary>
        public OperationResult<OfflineObtainDocumentResult> ObtainDocumentOffline(string documentId, int? documentVersion, ObtainDocumentMode mode,
            ObtainDocumentWarning initialWarning = ObtainDocumentWarning.None, bool isPrintRequest = false)
        {
            var echoInfo = (documentVersion.HasValue ? dataAdapter.ReadByIdAndVersion(userId, documentId, documentVersion.Value) : dataAdapter.ReadById(userId, documentId))
                .Where(echo => fileInfoHelper.Exists(echo.LocalFileName))
                .OrderByDescending(echo => echo.Version)
                .FirstOrDefault();

            // No record, or no record with a file on disk, yields DocumentNotFound.
            if (echoInfo == null)
            {
                return new OperationResult<OfflineObtainDocumentResult> { Status = OperationStatus.DocumentNotFound };
            }

            return OperationResult.Successful(new OfflineObtainDocumentResult
            {
                Id = echoInfo.Id,
                Identifier = echoInfo.NdDocumentEchoInfo?.Identifier,
                Version = echoInfo.Version,
                VersionLabel = echoInfo.VersionLabel,
                Name = Path.GetFileNameWithoutExtension(echoInfo.LocalFileName),
                Extension = fileInfoHelper.GetFileExtension(echoInfo.LocalFileName),
                LocalFileName = echoInfo.LocalFileName,
                EchoingFileState = echoInfo.State,
                Warning = initialWarning
            });
        }

        /// <summary>
        /// Always downloads into a fresh unique name in the attachments folder, built from the
        /// attachment name, its extension and the item's version label. The result's Document is
        /// null when the storage item is not a DocumentInfo.
        /// </summary>
        public OperationResult<ObtainDocumentResult> ObtainDocumentAttachment(StorageItemAttacmentInfo info, bool isEchoingAttachment)
        {
            var localFileName = GetUniqueFileName(index => FileNameNormalization.GetFullWebAttachmentLocalFileName(
                AttachmentsFolder, info.Name + "." + info.Extension, index, info.StorageItem.VersionLabel));

            return Download(localFileName, stream => zentaNorAdapter.ReadAttachment(info.StorageItem.Id, info.AttachmentId, stream))
                .ContinueWith(() =>
                {
                    // The copy is made read only before it is registered. The database gets a
                    // record only when the attachment is echoed.
                    fileInfoHelper.SetReadOnlyAttribute(localFileName);
                    if (isEchoingAttachment)
                    {
                        attachmentsDataAdapter.RegisterDocumentAttachment(userId, info.StorageItem.Id, localFileName, info.Name, info.Extension,
                            info.AttachmentItem.Description, info.AttachmentItem.Type, DateTime.UtcNow, EchoingFileState.ReadOnly, true);
                    }

                    // The state is always ReadOnly here, whether or not a record was saved.
                    return new ObtainDocumentResult
                    {
                        Document = info.StorageItem as DocumentInfo,
                        LocalFileName = localFileName,
                        AttachmentFilePath = localFileName,
                        EchoingFileState = EchoingFileState.ReadOnly
                    };
                });
        }

        /// <summary>
        /// Looks the attachment up by document id, name, extension, description and type. It is not
        /// found when the record is missing or its file is gone. Id, identifier and version come
        /// from the passed item, not from the record.
        /// </summary>
        public OperationResult<OfflineObtainDocumentResult> ObtainDocumentAttachmentOffline(StorageItemAttacmentInfo info)
        {
            var attachment = attachmentsDataAdapter.ReadDocumentAttachment(userId, info.StorageItem.Id, info.Name, info.Extension,
                info.AttachmentItem.Description, info.AttachmentItem.Type);

            if (attachment == null || !fileInfoHelper.Exists(attachment.LocalFileName))
            {
                return new OperationResult<OfflineObtainDocumentResult> { Status = OperationStatus.DocumentNotFound };
            }

            return OperationResult.Successful(new OfflineObtainDocumentResult
            {
                Id = info.StorageItem.Id,
                Identifier = info.StorageItem.Identifier,
                Version = info.StorageItem.Version,
                VersionLabel = info.StorageItem.VersionLabel,
                Name = info.Name,
                Extension = info.Extension,
                LocalFileName = attachment.LocalFileName,
                AttachmentFilePath = attachment.LocalFileName,
                EchoingFileState = attachment.AttachmentState
            });
        }

        /// <summary>
        /// Removal is left to the echo folder cleaner, which applies the force flags.
        /// </summary>
        public void ReleaseDocument(DocumentEchoInfo echoInfo, bool forceRemove = false, bool forceEchoRecordRemove = false)
        {
            echoFolderCleaner.RemoveDocument(echoInfo, forceRemove, forceEchoRecordRemove);
        }

        public void ReleaseDocumentAttachment(DocumentAttachmentEchoInfo documentAttachment, bool forceRelease = false)
        {
            attachmentsFolderCleaner.RemoveDocument(documentAttachment, forceRelease);
        }

        /// <summary>
        /// Downloads into a caller-chosen folder with the same name template. No database record is
        /// written, yet uniqueness is still checked against both tables.
        /// </summary>
        public OperationResult<string> DownloadDocument(string localFolderPath, DocumentInfo documentInfo, bool? addToRecents = null)
        {
            fileInfoHelper.CreateDirectoryIfDoesNotExist(localFolderPath);
            var localFileName = GetUniqueFileName(index => FileNameNormalization.GetFullLocalFileName(
                fileNameFormatTemplateHelper.GetFileNameTemplate(), localFolderPath, documentInfo, index));

            return Download(localFileName, stream => zentaNorAdapter.ReadDocument(documentInfo.Id, documentInfo.Version, stream, addToRecents ?? true))
                .WithResult(localFileName);
        }

        /// <summary>
        /// Named from the document name and the version extension, plus the version label. The read
        /// does not add the document to recents and can be cancelled.
        /// </summary>
        public OperationResult<string> DownloadPredictedDocument(LocalCachedDocumentInfo itemToDownload, CancellationToken cancellationToken = default(CancellationToken))
        {
            var folder = FileSystemPathsProvider.CreateDirectoryIfNotExist(CurrentCacheFolderPath, PredictedDocumentsFolderName);
            var localFileName = GetUniqueFileName(index => FileNameNormalization.GetFullLocalFileName(
                folder, itemToDownload.DocumentName + "." + itemToDownload.VersionExtension, index, itemToDownload.VersionLabel));

            return Download(localFileName, stream => zentaNorAdapter.ReadDocument(itemToDownload.EnvelopId, itemToDownload.Version, stream, false, cancellationToken))
                .WithResult(localFileName);
        }

        /// <summary>
        /// The extension of the new version comes from the source file, not from the document.
        /// </summary>
        public OperationResult<StorageItemInfo> CreateUnofficialVersionBySource(DocumentInfo documentInfo, string sourceFileName, string description)
        {
            return zentaNorAdapter.CreateAndUploadUnofficialDocumentVersion(documentInfo.Id, documentInfo.Version,
                fileInfoHelper.GetFileExtension(sourceFileName), description, sourceFileName, false, documentInfo.ContentServerSupported);
        }

        /// <summary>
        /// The desired name drops its extension only when it matches the source's, ignoring case.
        /// Example: "Report.DOCX" with source "a.docx" gives the name "Report"; "Report.txt" with
        /// source "a.docx" gives "Report.txt" plus ".docx". With convertToPdf, ".pdf" replaces the
        /// source extension.
        /// </summary>
        public string CreateUniqueAttachmentByNameAndSource(string desiredFileName, string sourceFileName, bool convertToPdf = false, string versionLabel = null,
            string attachmentFolder = null, bool isPdfA = true, bool preserveMarkup = false, bool normalizeFileName = false)
        {
            // Without a given folder, each attachment gets its own new random folder inside the
            // attachments folder.
            var folder = attachmentFolder ?? CreateUniqueFolderInAttachmentsFolder();
            var sourceExtension = Path.GetExtension(sourceFileName);
            var name = string.Equals(Path.GetExtension(desiredFileName), sourceExtension, StringComparison.OrdinalIgnoreCase)
                ? Path.GetFileNameWithoutExtension(desiredFileName)
                : desiredFileName;
            if (normalizeFileName)
            {
                name = FileNameNormalization.Normalize(name, " ");
            }

            var localFileName = GetUniqueFileName(index => FileNameNormalization.GetFullLocalFileName(
                folder, name + (convertToPdf ? ".pdf" : sourceExtension), index, versionLabel));

            // The converter's return value is not used. Success is judged only by whether the
            // target file now exists, and an InvalidOperationException is thrown otherwise.
            if (convertToPdf)
            {
                pdfConverter.TryConvertToPdf(localFileName, sourceFileName, isPdfA, preserveMarkup);
                if (!fileInfoHelper.Exists(localFileName))
                {
                    throw new InvalidOperationException("The source file could not be converted to PDF.");
                }
            }
            else
            {
                fileInfoHelper.Copy(sourceFileName, localFileName, false);
            }

            return localFileName;
        }

        /// <summary>
        /// Keeps the attachment's own extension. The folder defaults to the one the attachment is
        /// already in, so it is renamed in place.
        /// </summary>
        public string RenameAttachment(string attachmentFileName, string documentName, string versionLabel, string attachmentFolder = null, bool normalizeFileName = false)
        {
            var folder = attachmentFolder ?? Path.GetDirectoryName(attachmentFileName);
            var name = normalizeFileName ? FileNameNormalization.Normalize(documentName, " ") : documentName;
            var localFileName = GetUniqueFileName(index => FileNameNormalization.GetFullLocalFileName(
                folder, name + Path.GetExtension(attachmentFileName), index, versionLabel));

            fileInfoHelper.Move(attachmentFileName, localFileName);
            return localFileName;
        }

        /// <summary>
        /// Draws random names until one is not an existing folder, then creates it. Two callers can
        /// still draw the same name between the check and the create.
        /// </summary>
        public string CreateUniqueFolderInAttachmentsFolder()
        {
            string folder;
            do
            {
                folder = Path.Combine(AttachmentsFolder, randomNamesGenerator.GetRandomFolderName());
            }
            while (fileInfoHelper.FolderExists(folder));

            return FileSystemPathsProvider.CreateDirectoryIfNotExist(folder);
        }

        /// <summary>
        /// ".zip" is appended unless the name already ends with it in any case. Entries use only
        /// the file name, so source folders are not kept in the archive.
        /// </summary>
        public string CreateZipArchive(List<string> files, string archiveName)
        {
            var archiveFileName = Path.Combine(CreateUniqueFolderInAttachmentsFolder(),
                archiveName.EndsWith(".zip", StringComparison.OrdinalIgnoreCase) ? archiveName : archiveName + ".zip");

            using (var archive = ZipFile.Open(archiveFileName, ZipArchiveMode.Create))
            {
                foreach (var file in files)
                {
                    archive.CreateEntryFromFile(file, Path.GetFileName(file));
                }
            }

            return archiveFileName;
        }

        /// <summary>
        /// Subtracts the length of the attachments folder joined with one random folder name, plus
        /// one for the separator. Example: a maximum of 200 and a 60-character folder path give
        /// 139. The result assumes later random names are as long as this sample.
        /// </summary>
        public int GetMaxAllowedAttachmentNameLength()
        {
            return FileNameNormalization.MaxFileNameLength
                   - Path.Combine(AttachmentsFolder, randomNamesGenerator.GetRandomFolderName()).Length
                   - 1;
        }

        /// <summary>
        /// Reserves a unique name directly in the attachments folder, with no version label or
        /// random subfolder, and records it. No file is written.
        /// </summary>
        public DocumentAttachmentEchoInfo RegisterUniqueDocumentAttachment(string documentId, string attachmentName, string attachmentExtension,
            string description, string type, DateTime? attachmentCreationDate, EchoingFileState attachmentState)
        {
            var localFileName = GetUniqueFileName(index => FileNameNormalization.GetFullLocalFileName(
                AttachmentsFolder, attachmentName + "." + attachmentExtension, index));

            return attachmentsDataAdapter.RegisterDocumentAttachment(userId, documentId, localFileName, attachmentName, attachmentExtension, description, type,
                attachmentCreationDate, attachmentState, true);
        }

        /// <summary>
        /// The target state comes from the mode. Modes without checkout skip the server call and
        /// count as newly opened.
        /// </summary>
        private OperationResult<ObtainDocumentResult> ObtainVersion(DocumentInfo info, ObtainDocumentMode mode, ObtainDocumentWarning initialWarning,
            bool addToRecent, bool isObtainingFormIndependentProcess, bool isPrintRequest)
        {
            var state = mode.GetFileStateForObtainMode();
            var checkoutResult = mode.IsObtainModeWithoutCheckout()
                ? OperationResult.Successful(true)
                : checkoutManager.Checkout(info.Id, info.Version, userId, info, addToRecent, state == EchoingFileState.ReadOnly,
                    mode == ObtainDocumentMode.ForceCheckout, isPrintRequest: isPrintRequest);

            return checkoutResult.ContinueWith(isNewlyOpened =>
            {
                // The first record for this id and version whose file still exists. Records with
                // missing files are ignored and a new one is made below.
                var echoInfo = dataAdapter.ReadByIdAndVersion(userId, info.Id, info.Version)
                    .FirstOrDefault(echo => fileInfoHelper.Exists(echo.LocalFileName));

                // An opened copy, or one changed here and not uploaded yet, is handed back as it is; any other copy is brought up to date.
                if (echoInfo != null && (!isNewlyOpened || fileInfoHelper.GetLastWriteTimeTicksUtc(echoInfo.LocalFileName) != echoInfo.WriteTicks))
                {
                    // The handed-back state is the stored record's state, not the one the mode
                    // asks for. A copy that was already opened gets the AlreadyOpened warning
                    // instead of the initial one.
                    return OperationResult.Successful(CreateObtainResult(info, echoInfo.LocalFileName, echoInfo.State,
                        isNewlyOpened ? initialWarning : ObtainDocumentWarning.AlreadyOpened));
                }

                // An existing record keeps its file name and is overwritten by the download.
                // Otherwise a new record with a unique name is made.
                echoInfo = echoInfo ?? CreateUniqueEchoingFile(info, state, isObtainingFormIndependentProcess);
                var downloadResult = Download(echoInfo.LocalFileName, stream => zentaNorAdapter.ReadDocument(info.Id, info.Version, stream, addToRecent));
                // Download has already deleted the file. The record is deleted too, even a
                // pre-existing one, so no record points at a missing file.
                if (!downloadResult.IsSuccessful)
                {
                    dataAdapter.Delete(userId, echoInfo.LocalFileName);
                    return downloadResult.ToEmptyResult<ObtainDocumentResult>();
                }

                // Set only after the download, because Download clears the attribute to be able to
                // overwrite the file.
                if (state == EchoingFileState.ReadOnly)
                {
                    fileInfoHelper.SetReadOnlyAttribute(echoInfo.LocalFileName);
                }

                // Stores the file's write ticks after the download. The comparison above uses them
                // to tell local edits from an unchanged download.
                dataAdapter.UpdateLastModified(userId, echoInfo.LocalFileName, state, DateTime.Now,
                    fileInfoHelper.GetLastWriteTimeTicksUtc(echoInfo.LocalFileName));

                return OperationResult.Successful(CreateObtainResult(info, echoInfo.LocalFileName, state, initialWarning));
            });
        }

        private ObtainDocumentResult CreateObtainResult(DocumentInfo info, string localFileName, EchoingFileState state, ObtainDocumentWarning warning)
        {
            return new ObtainDocumentResult
            {
                Document = info,
                LocalFileName = localFileName,
                EchoingFileState = state,
                VersionLabel = info.VersionLabel,
                Warning = warning
            };
        }

        /// <summary>
        /// An existing file has its read-only attribute cleared first so that File.Create can
        /// truncate and overwrite it.
        /// </summary>
        private OperationResult Download(string localFileName, Func<Stream, OperationResult> read)
        {
            if (fileInfoHelper.Exists(localFileName))
            {
                fileInfoHelper.ResetReadOnlyAttribute(localFileName);
            }

            OperationResult result;
            // The using block closes the stream before the failure branch deletes the file, since
            // File.Create holds the file open without sharing.
            using (var stream = File.Create(localFileName))
            {
                result = read(stream);
            }

            // A failed read leaves no partial file behind. The caller removes any database record.
            if (!result.IsSuccessful)
            {
                fileInfoHelper.Delete(localFileName);
            }

            return result;
        }

        /// <summary>
        /// Tries index 0, 1, 2 and so on until a name is free on disk and in both database tables.
        /// Example: index 0 exists on disk and index 1 is only recorded in the database, so index 2
        /// is returned.
        /// </summary>
        private string GetUniqueFileName(Func<int, string> fileNameForIndex)
        {
            var index = 0;
            string fileName;
            while (fileInfoHelper.Exists(fileName = fileNameForIndex(index)) || dataAdapter.IsFileExistsInDatabase(fileName)
                   || attachmentsDataAdapter.IsNdDocumentAttachmentFileExistsInDatabase(fileName))
            {
                index++;
            }

            return fileName;
        }
    }
}
