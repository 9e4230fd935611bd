/*
 * Removes viewed tracked echo documents through the base tracked-documents pass, handing each file
 * to the backup manager before it is deleted. Both the candidate query and the next-pass date are
 * limited to records in the Viewed state.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using ZentaNor.Client.Common.Interfaces;
using ZentaNor.Client.Common.Models;

namespace ZentaNor.Client.BusinessLogic
{
    public class EchoFolderCleaner : BaseFolderWithTrackedDocumentsCleaner<DocumentEchoInfo>
    {
        private readonly INdDocumentsBackupManager backupManager;

        public EchoFolderCleaner(IExceptionLogger exceptionLogger, 
            IFileInfoHelper fileInfoHelper,
            IEchoingDataAdapter dataAdapter,
            IEchoingSettings echoingSettings, 
            IFolderCleaningSettings folderCleaningSettings,            
            INdDocumentsBackupManager backupManager,
            IScheduler asyncSchedulerInstance)
            : base(exceptionLogger, fileInfoHelper, dataAdapter, echoingSettings, folderCleaningSettings, asyncSchedulerInstance)
        {
            this.backupManager = backupManager;
        }

        protected override void CopyDocumentToBackupBeforeRemoving(DocumentEchoInfo echoInfo)
        {
            // This runs before the read-only attribute is reset and the file is deleted, so the
            // backup manager still sees the file as it was.
            backupManager.BackupFileIfHasNotUploadedChanges(echoInfo, false);
        }

        protected override IEnumerable<DocumentEchoInfo> GetFilesToRemove()
        {
            var now = DateTime.Now;
            var retentionTime = now.AddDays(-EchoingSettings.EchoRetention);
            // Only Viewed records are queried, which matches the state test in
            // CheckIfDocumentCanBeRemoved.
            return DataAdapter.ReadExpiredFilesWithoutNestedProperties(CurrentUserId, now, retentionTime, new[] { EchoingFileState.Viewed });
        }

        protected override bool CheckIfDocumentCanBeRemoved(DocumentEchoInfo echoInfo)
        {
            // Retention counts from the last Accessed time. An echo, or an unknown IsEcho,
            // accessed 2 days ago with a retention of 7 is kept about 5 more days; a non-echo
            // expires as soon as Accessed is past.
            return echoInfo.State == EchoingFileState.Viewed && 
                ((echoInfo.IsEcho ?? true ? echoInfo.Accessed.AddDays(EchoingSettings.EchoRetention) : echoInfo.Accessed) < DateTime.Now);
        }

        protected override string GetFilePath(DocumentEchoInfo echoInfo)
        {
            return echoInfo.LocalFileName;
        }

        protected override void DeleteDocumentFromDataBase(DocumentEchoInfo echoInfo)
        {
            // Unlike the attachment delete, this record delete is scoped to the current user.
            DataAdapter.Delete(CurrentUserId, echoInfo.LocalFileName);
        }

        protected override DateTime GetMinDateToRemoveFile()
        {
            // The oldest Accessed time among Viewed records, plus retention, sets the next pass,
            // in line with the rule above.
            return DataAdapter.GetMinAccessed(CurrentUserId, new[] { EchoingFileState.Viewed });
        }
    }
}
