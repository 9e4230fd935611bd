/*
 * Carries out the attachment-specific steps of an upload. Each state callback writes a SaveStatus
 * into the echoing attachments store under the upload object's FullFileName, which is the key
 * every store call shares. Content goes up through the documents adapter's
 * UpdateDocumentAttachment, and journal entries go through JournalHelper. Both
 * CopyDocumentToTempFolder and LoadUploadObjectData set WriteTimeTicks on the upload object, so
 * the recorded write time depends on which of them ran last.
 */
using System;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Rest.Contracts.Models.V2;
using IZentaNorAdapter = ZentaNor.Client.Common.Contracts.Interfaces.IZentaNorAdapter;
using JournalHelper = ZentaNor.Client.Common.Contracts.Infrastructure.JournalHelper;

namespace ZentaNor.Client.BusinessLogic.Uploading
{
    /// <summary>
    /// Uploads an echoed attachment of a document (a comparison, an e-mail attachment) over the document's attachment of
    /// that name, and keeps its save status in the local database, where the echoing reads it when the upload finishes
    /// </summary>
    public class DocumentAttachmentUploader : IDocumentUploader<DocumentAttachmentUploadObject, DocumentAttachment>
    {
        /// <summary>
        /// Keyed by each attachment's FullFileName; holds the save status of every step below.
        /// </summary>
        private readonly IEchoingAttachmentsDataAdapter echoingAttachmentsDataAdapter;
        private readonly IFileInfoHelper fileHelper;
        private readonly IZentaNorAdapter documentsAdapter;
        private readonly IEventStream eventStream;

        public DocumentAttachmentUploader(
            IEchoingAttachmentsDataAdapter echoingAttachmentsDataAdapter,
            IFileInfoHelper fileHelper,
            IZentaNorAdapter documentsAdapter,
            IEventStream eventStream)
        {
            this.echoingAttachmentsDataAdapter = echoingAttachmentsDataAdapter;
            this.fileHelper = fileHelper;
            this.documentsAdapter = documentsAdapter;
            this.eventStream = eventStream;
        }

        public EventHandler<DocumentSaveArgs<DocumentAttachmentUploadObject, DocumentAttachment>> UploadFinished { get; set; }
        /// <summary>
        /// The limit comes from the shared FileInfoHelper constant, not from any per-instance
        /// setting.
        /// </summary>
        public long MaxUploadSize => FileInfoHelper.MaxAttachmentUploadFileSize;

        public void ProcessUploadingState(DocumentAttachmentUploadObject uploadObject, int progressPercentage, SaveStatus uploadingStatus = SaveStatus.Uploading)
        {
            // Defaults to Uploading, but a caller may pass another status; the store gets that
            // status while the tray message below always carries Started.
            echoingAttachmentsDataAdapter.UpdateAttachmentSaveState(uploadObject.FullFileName, uploadingStatus);

            // The tray counts the attachment as uploading from here until the echoing pushes the upload's end (Uploaded or UploadFailed).
            eventStream.Push(new UploadDocumentAttachmentMessage(uploadObject.AttachmentNameWithExtension, uploadObject.FullFileName, SaveStatus.Started));
        }

        public void ProcessWaitingForConnectionState(DocumentAttachmentUploadObject uploadObject)
        {
            // Recorded while there is no connection, so the store shows the attachment as still
            // owed an upload.
            echoingAttachmentsDataAdapter.UpdateAttachmentSaveState(uploadObject.FullFileName, SaveStatus.NeedToBeUploaded);
        }

        public void SaveUploadState(DocumentAttachmentUploadObject uploadObject, OperationResult<DocumentAttachment> uploadOperation)
        {
            // Success maps to Uploaded and any failure to UploadFailed; these are the only two
            // outcomes written once the upload has run.
            echoingAttachmentsDataAdapter.UpdateAttachmentSaveState(uploadObject.FullFileName,
                uploadOperation.IsSuccessful ? SaveStatus.Uploaded : SaveStatus.UploadFailed);
        }

        public void AddJournalRecord(DocumentAttachmentUploadObject uploadObject, string filePath, string journalRecord)
        {
            // This overload journals the given filePath rather than FullFileName, and it passes
            // null in the same slot as the overload below.
            JournalHelper.AddRecord(journalRecord, uploadObject.UserId, uploadObject.DocumentId, null, filePath);
        }

        public void AddJournalRecord(DocumentAttachmentUploadObject uploadObject, OperationResult<DocumentAttachment> uploadOperationResult, string journalRecord)
        {
            // Same record as the overload above, but with the attachment's own path and the upload
            // result attached.
            JournalHelper.AddRecord(journalRecord, uploadObject.UserId, uploadObject.DocumentId, null, uploadObject.FullFileName, uploadOperationResult);
        }

        public void CopyDocumentToTempFolder(DocumentAttachmentUploadObject uploadObject, string sourceFileName, string tempFileName)
        {
            // The write time is read from the source before the copy, so WriteTimeTicks belongs to
            // the content being sent even if the source changes afterwards; the copy overwrites
            // any existing temp file.
            uploadObject.WriteTimeTicks = fileHelper.GetLastWriteTimeTicksUtc(sourceFileName);
            fileHelper.Copy(sourceFileName, tempFileName, true);
        }

        public OperationResult<DocumentAttachment> UploadDocument(DocumentAttachmentUploadObject uploadObject, string sourceFileName, string tempFileName)
        {
            // Sends the file at tempFileName, so that copy must already exist; the call replaces
            // the document's attachment of this name and extension.
            return documentsAdapter.UpdateDocumentAttachment(uploadObject.DocumentId, uploadObject.AttachmentName, uploadObject.AttachmentExtension,
                uploadObject.AttachmentDescription, tempFileName, uploadObject.AttachmentType);
        }

        public void LoadUploadObjectData(DocumentAttachmentUploadObject uploadObject)
        {
            // An attachment with no record in the store cannot be uploaded: the throw stops it
            // before its write time is read.
            if (echoingAttachmentsDataAdapter.ReadDocumentAttachment(uploadObject.FullFileName) == null)
            {
                throw new InvalidOperationException("Document attachment info does not exist.");
            }

            // Unlike CopyDocumentToTempFolder, this reads the write time from FullFileName itself.
            uploadObject.WriteTimeTicks = fileHelper.GetLastWriteTimeTicksUtc(uploadObject.FullFileName);
        }

        public bool CheckContentUploadingShouldBeOmitted(DocumentAttachmentUploadObject uploadObject)
        {
            // Attachment content is never skipped: every queued attachment goes through the
            // upload.
            return false;
        }
    }
}
