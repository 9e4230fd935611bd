/*
 * Stores attachment records per user and document, and each record is later addressed by its
 * attachment path. Registration captures the file path, name, extension, description, type,
 * creation date, state and an echo flag. Later calls update the save status, backup path, state,
 * dates and echo flag by that path, and queries read attachments back by path, by identity, by
 * state or by expiry.
 */
using System;
using System.Collections.Generic;

using ZentaNor.Client.COM.States;
using ZentaNor.Client.Common.Contracts.Models;

namespace ZentaNor.Client.Common.Contracts.Interfaces
{
    public interface IEchoingAttachmentsDataAdapter
    {
        bool IsNdDocumentAttachmentFileExistsInDatabase(string fileName);
        /// <summary>
        /// The creation date arrives here as DateTime?, while UpdateAttachmentCreationDate takes a
        /// long.
        /// </summary>
        DocumentAttachmentEchoInfo RegisterDocumentAttachment(
            string userId,
            string documentId,
            string filePath,
            string attachmentName,
            string attachmentExtension,
            string attachmentDescription,
			string type,
            DateTime? attachmentCreationDate,
            EchoingFileState attachmentState,
            bool isEcho);

        void DeleteDocumentAttachment(string documentAttachmentPath);

        void UpdateAttachmentSaveState(string documentAttachmentPath, SaveStatus saveStatus);

        void UpdateAttachmentBackupData(string documentAttachmentPath, string backupFilePath);

        void UpdateAttachmentState(string documentAttachmentPath, EchoingFileState attachmentState);

        void UpdateAttachmentLastUsedDate(string documentAttachmentPath, long attachmentLastUsedDate);

        void UpdateAttachmentCreationDate(string documentAttachmentPath, long attachmentCreationDate);

        DocumentAttachmentEchoInfo ReadDocumentAttachment(string documentAttachmentPath);

        /// <summary>
        /// This lookup identifies an attachment by user, document, name, extension, description and
        /// type, without its file path.
        /// </summary>
        DocumentAttachmentEchoInfo ReadDocumentAttachment(
            string userId,
            string documentId,
            string attachmentName,
            string attachmentExtension,
            string attachmentDescription,
            string type
            );

        /// <summary>
        /// Takes separate expiry cut-off dates for non-echo and echo attachments.
        /// </summary>
        IEnumerable<DocumentAttachmentEchoInfo> ReadExpiredDocumentAttachments(string userId, DateTime notEchoAttachmentsExpiredDate, DateTime echoAttachmentsExpiredDate);

        /// <summary>
        /// states is a params array, so a call that names no states passes an empty array.
        /// </summary>
        IEnumerable<DocumentAttachmentEchoInfo> ReadAllAttachments(string userId, params EchoingFileState[] states);

        DateTime GetMinDocumentAttachmentLastUsedDate(string userId);

        void UpdateAttachmentIsEchoState(string documentAttachmentPath, bool isEcho);

	}
}
