/*
 * Removes tracked document attachments through the base tracked-documents pass. Candidates come
 * from the data adapter for the current user within the retention window, no copy is made before
 * deletion, and the next pass follows the oldest attachment creation date.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.BusinessLogic
{
    public class ComparisonsFolderCleaner : BaseFolderWithTrackedDocumentsCleaner<DocumentAttachmentEchoInfo> 
    {        
        public ComparisonsFolderCleaner(IExceptionLogger exceptionLogger, 
            IFileInfoHelper fileInfoHelper,
            IEchoingDataAdapter dataAdapter,
            IEchoingSettings echoingSettings, 
            IFolderCleaningSettings folderCleaningSettings,
            IScheduler asyncSchedulerInstance)
            : base(exceptionLogger, fileInfoHelper, dataAdapter, echoingSettings, folderCleaningSettings, asyncSchedulerInstance)
        {
        }

        /// <summary>
        /// Left empty, so attachment files are deleted without any prior copy.
        /// </summary>
        protected override void CopyDocumentToBackupBeforeRemoving(DocumentAttachmentEchoInfo echoInfo)
        {
            
        }

        protected override IEnumerable<DocumentAttachmentEchoInfo> GetFilesToRemove()
        {
            // The adapter gets both now and a cutoff EchoRetention days earlier; with a retention
            // of 7, the cutoff is seven days ago.
            var now = DateTime.Now;
            var retentionTime = now.AddDays(-EchoingSettings.EchoRetention);
            return DataAdapter.ReadExpiredDocumentAttachments(CurrentUserId, now, retentionTime);
        }

        protected override bool CheckIfDocumentCanBeRemoved(DocumentAttachmentEchoInfo echoInfo)
        {           
            // An item is removable when its time has passed and it is either Viewed or saved as
            // Backup with a backup file name. An echo, or an unknown IsEcho, expires EchoRetention
            // days after CreatedDate; a non-echo expires at CreatedDate itself.
            return (echoInfo.IsEcho ?? true ? echoInfo.CreatedDate.AddDays(EchoingSettings.EchoRetention) : echoInfo.CreatedDate) < DateTime.Now &&
                (echoInfo.AttachmentState == EchoingFileState.Viewed || 
                 (echoInfo.SaveStatus == SaveStatus.Backup && 
                  !string.IsNullOrWhiteSpace(echoInfo.BackupFileName)));
        }

        protected override string GetFilePath(DocumentAttachmentEchoInfo echoInfo)
        {
            return echoInfo.LocalFileName;
        }

        protected override void DeleteDocumentFromDataBase(DocumentAttachmentEchoInfo echoInfo)
        {
            // The record is deleted by local file name only, with no user given.
            DataAdapter.DeleteDocumentAttachment(echoInfo.LocalFileName);
        }

        protected override DateTime GetMinDateToRemoveFile()
        {
            // The base class adds EchoRetention days to this date to book the next pass.
            return DataAdapter.GetMinDocumentAttachmentCreationDate(CurrentUserId);
        }
    }
}
