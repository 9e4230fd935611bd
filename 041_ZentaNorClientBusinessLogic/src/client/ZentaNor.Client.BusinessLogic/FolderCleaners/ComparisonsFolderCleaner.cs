/*
 * Cleans the comparisons folder by plugging document-attachment records into the tracked-document
 * removal flow. Expired attachments are read for the current user, and each one is checked against
 * its creation date and save state. Its record is then deleted by local file name, and no backup
 * is taken before the file is removed.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;

using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.COM.States;

namespace ZentaNor.Client.BusinessLogic.FolderCleaners
{
    public class ComparisonsFolderCleaner
        : BaseFolderWithTrackedDocumentsCleaner<DocumentAttachmentEchoInfo>
    {
        private readonly IEchoingAttachmentsDataAdapter echoingAttachmentsDataAdapter;


        public ComparisonsFolderCleaner(IExceptionLogger exceptionLogger, IFileInfoHelper fileInfoHelper, IEchoingDataAdapter dataAdapter, IEchoingSettingsAdapter echoingSettingsAdapter,
            IFolderCleaningSettings folderCleaningSettings, IScheduler asyncSchedulerInstance, IEchoingAttachmentsDataAdapter echoingAttachmentsDataAdapter)
            : base(exceptionLogger, fileInfoHelper, dataAdapter, echoingSettingsAdapter, folderCleaningSettings, asyncSchedulerInstance)
        {
            this.echoingAttachmentsDataAdapter = echoingAttachmentsDataAdapter;
        }


        protected override void CopyDocumentToBackupBeforeRemoving(DocumentAttachmentEchoInfo echoInfo)
        {
            // do nothing
        }

        protected override IEnumerable<DocumentAttachmentEchoInfo> GetFilesToRemove()
        {
            var currentDate = DateTime.Now;
            var maxAccessedDate = currentDate.AddDays(-EchoingSettingsAdapter.EchoRetention);
            // The adapter receives both the current time and that time minus EchoRetention days;
            // for a retention of 30, that is thirty days ago.
            return echoingAttachmentsDataAdapter.ReadExpiredDocumentAttachments(CurrentUserId, currentDate, maxAccessedDate);
        }

        protected override bool CheckIfDocumentCanBeRemoved(DocumentAttachmentEchoInfo echoInfo)
        {
            // A missing IsEcho counts as an echo. An echo created 40 days ago with retention 30
            // expired 10 days ago; a non-echo expires at its creation time, so only the state test
            // below holds it back.
            var attachmentExpirationTime = (echoInfo.IsEcho.GetValueOrDefault(true) ? echoInfo.CreatedDate.AddDays(EchoingSettingsAdapter.EchoRetention) : echoInfo.CreatedDate);

            // Even once expired, the attachment is removed only if it is NotActual, or if it has
            // been saved and has a non-blank backup file name.
            return attachmentExpirationTime < DateTime.Now
                   &&
                       (echoInfo.AttachmentState == EchoingFileState.NotActual || 
                       (echoInfo.SaveStatus == SaveStatus.Saved && !string.IsNullOrWhiteSpace(echoInfo.BackupFileName)));
        }

        protected override string GetFilePath(DocumentAttachmentEchoInfo echoInfo)
        {
            return echoInfo.LocalFileName;
        }

        protected override void DeleteDocumentFromDataBase(DocumentAttachmentEchoInfo echoInfo)
        {
            // Records are keyed by local file name here, matching the path GetFilePath hands to
            // the base flow.
            echoingAttachmentsDataAdapter.DeleteDocumentAttachment(echoInfo.LocalFileName);
        }

        protected override DateTime GetMinDateToRemoveFile()
        {
            return echoingAttachmentsDataAdapter.GetMinDocumentAttachmentLastUsedDate(CurrentUserId);
        }

    }
}
