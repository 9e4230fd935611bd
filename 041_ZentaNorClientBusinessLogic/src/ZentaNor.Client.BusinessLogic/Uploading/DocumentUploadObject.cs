/*
 * Holds the mutable state of one document upload, which DocumentUploader reads and updates between
 * steps. Version is the version the upload started from. UploadedVersion starts equal to it and is
 * moved to any newly created version, so status calls follow the new version while the original
 * stays known. The version-created flags change only through SetVersionCreated.
 */
using System;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.BusinessLogic.Uploading
{
    public class DocumentUploadObject : BaseUploadObject
    {
        public DocumentUploadObject(
            string userId, string id, int version, string versionLabel, bool recent, string localPath, bool persistLastModified, bool persistEmailMetaData,
            bool retryUploads, string cabinetId, ClientContext context = null, bool deleteIfFailed = false) : base(userId, localPath, retryUploads, context)
        {
            Id = id;
            Version = version;
            UploadedVersion = version;
            VersionLabel = versionLabel;
            AddToRecent = recent;
            PersistLastModified = persistLastModified;
            PersistEmailMetaData = persistEmailMetaData;
            IsVersionCreated = false;
            DeleteIfFailed = deleteIfFailed;
            CabinetId = cabinetId;
        }

        public string Id { get; set; }
        public int Version { get; set; }
        public bool AddToRecent { get; set; }
        public bool PersistLastModified { get; set; }
        public bool PersistEmailMetaData { get; set; }
        public bool IsVersionCreated { get; private set; }
        public bool IsCreatedVersionOfficial { get; private set; }
        public string UnofficialVersionCreatedMessage { get; private set; }
        /// <summary>
        /// Differs from Version only after a new version was created during upload.
        /// </summary>
        public int UploadedVersion { get; set; }
        public DocumentEchoInfo DocumentInfo { get; set; }
        public bool LogOverwriteAction { get; set; }
        public string OriginalDocumentName { get; set; }
        public string VersionLabel { get; set; }
        public bool DeleteIfFailed { get; set; }
        public int? PreviousOfficialVersion { get; set; }
        public bool SetOfficial { get; set; }
        /// <summary>
        /// Null unless a multipart upload route assigns a key.
        /// </summary>
        public string MultipartUploadCleanupKey { get; set; }
        public override string CabinetId { get; }

        /// <summary>
        /// The official path calls this without a message, so the message stays empty. Unofficial
        /// creation passes the conflict message.
        /// </summary>
        public void SetVersionCreated(bool isOfficial, string message = "")
        {
            IsVersionCreated = true;
            IsCreatedVersionOfficial = isOfficial;
            UnofficialVersionCreatedMessage = message;
        }
    }
}
