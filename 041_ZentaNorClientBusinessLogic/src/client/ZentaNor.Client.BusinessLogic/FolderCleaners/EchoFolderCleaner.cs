/*
 * Cleans the echo folder in two passes. First it walks the paths kept by the deleted-documents
 * adapter: it deletes each file whose last access is at least EchoRetention days old and forgets
 * paths whose file is gone. Then the base flow removes NotActual echo records, backing up changes
 * that were not uploaded and announcing each deletion on the event stream. The next run date is
 * the earlier of two values: the oldest NotActual access date, and the oldest last-access time
 * among the deleted-list files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.COM.States;
using ZentaNor.Client.Common.Contracts.Models.Messages.NotificationArea;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Infrastructure.Tracing;

namespace ZentaNor.Client.BusinessLogic.FolderCleaners
{
    public class EchoFolderCleaner : BaseFolderWithTrackedDocumentsCleaner<DocumentEchoInfo>
    {
        private readonly INdDocumentsBackupManager backupManager;
        private readonly IEventStream eventStream;
        private readonly IDeletedDocumentsAdapter deletedDocumentsAdapter;


        public EchoFolderCleaner(IExceptionLogger exceptionLogger, IFileInfoHelper fileInfoHelper, IEchoingDataAdapter dataAdapter, IEchoingSettingsAdapter echoingSettingsAdapter,
            IFolderCleaningSettings folderCleaningSettings, INdDocumentsBackupManager backupManager, 
            IScheduler asyncSchedulerInstance, IEventStream eventStream, IDeletedDocumentsAdapter deletedDocumentsAdapter)
            : base(exceptionLogger, fileInfoHelper, dataAdapter, echoingSettingsAdapter, folderCleaningSettings, asyncSchedulerInstance)
        {
            this.backupManager = backupManager;
            this.eventStream = eventStream;
            this.deletedDocumentsAdapter = deletedDocumentsAdapter;
        }


        protected override void CopyDocumentToBackupBeforeRemoving(DocumentEchoInfo echoInfo)
        {
            backupManager.BackupFileIfHasNotUploadedChanges(echoInfo, false);
        }

        protected override void RemoveExpiredFiles(CancellationToken token, string folderPath)
        {
            // Returning here also skips base.RemoveExpiredFiles, so neither the base walk nor its
            // rescheduling runs when the path is empty or the folder is missing.
            if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath)) return;

            // Unlike the base walk, this loop has no catch around it, so any exception here other
            // than the traced reset failure leaves the method and skips the base pass.
            foreach (var document in deletedDocumentsAdapter.GetAllDocuments(folderPath).TakeWhile(a => !token.IsCancellationRequested))
            {
                if (FileInfoHelper.Exists(document))
                {
                    // Example: with EchoRetention 30, a file last accessed exactly 30 days ago
                    // qualifies because the test is <=, while one accessed 29 days ago stays for a
                    // later run.
                    if (FileInfoHelper.GetLastAccessTimeUtc(document).AddDays(EchoingSettingsAdapter.EchoRetention) <= DateTime.UtcNow)
                    {
                        try
                        {
                            FileInfoHelper.ResetReadOnlyAttribute(document);
                        }
                        catch (FileNotFoundException fileNotFoundException)
                        {
                            TracingHelper.WriteIfEnabled(
                                "RemoveDocument: Unable to reset read only attributes RemoveDocument: {0}{1}{2}", document,
                                Environment.NewLine, fileNotFoundException);
                        }

                        var result = ExceptionHelper.SafeRetryIfFileLocked(() => FileInfoHelper.Delete(document));

                        // The path stays in the deleted list when the delete helper does not
                        // return true.
                        if (result)
                            deletedDocumentsAdapter.RemoveDocument(document);
                    }
                }
                else
                {
                    // A listed path with no file on disk is simply dropped from the list.
                    deletedDocumentsAdapter.RemoveDocument(document);
                }
            }

            // The base pass runs second and reschedules in its finally block.
            base.RemoveExpiredFiles(token, folderPath);
        }

        protected override IEnumerable<DocumentEchoInfo> GetFilesToRemove()
        {
            var currentDate = DateTime.Now;
            var maxAccessedDate = currentDate.AddDays(-EchoingSettingsAdapter.EchoRetention);
            return
                DataAdapter.ReadExpiredFilesWithoutNestedProperties(
                    CurrentUserId, 
                    currentDate, 
                    maxAccessedDate,
                    EchoingFileState.NotActual);
        }

        protected override bool CheckIfDocumentCanBeRemoved(DocumentEchoInfo echoInfo)
        {
            // The state is checked again here because RemoveDocument is public and may receive
            // records that GetFilesToRemove did not pick.
            if (echoInfo.State == EchoingFileState.NotActual)
            {
                // Expiry counts from Accessed. A null IsEcho is treated as an echo, and a non-echo
                // counts as expired as soon as its access time has passed.
                var documentExpirationTime = (echoInfo.IsEcho.GetValueOrDefault(true) ? echoInfo.Accessed.AddDays(EchoingSettingsAdapter.EchoRetention) : echoInfo.Accessed);
                return documentExpirationTime < DateTime.Now;
            }
            return false;
        }

        protected override string GetFilePath(DocumentEchoInfo echoInfo)
        {
            return echoInfo.LocalFileName;
        }

        protected override void DeleteDocumentFromDataBase(DocumentEchoInfo echoInfo)
        {
            DataAdapter.Delete(CurrentUserId, echoInfo.LocalFileName);

            // The message is pushed only after the record is deleted, and it carries the
            // document's id and version.
            eventStream.Push(new DocumentDeletedFromEchoMessage { DocumentId = echoInfo.Id, Version = echoInfo.Version });
        }

        protected override DateTime GetMinDateToRemoveFile()
        {
            var minNotActual = DataAdapter.GetMinAccessed(
                CurrentUserId, 
                EchoingFileState.NotActual);
            // MaxValue stands for there being no deleted-list file. Min below needs the Any guard,
            // because Min on an empty DateTime sequence throws.
            var minInDeleted = DateTime.MaxValue;
            var deletedFiles = deletedDocumentsAdapter.GetAllDocuments(FolderPath);
            if (deletedFiles.Any())
                minInDeleted = deletedFiles.Select(
                    (filePath) =>
                    {
                        try
                        {
                            try
                            {
                                // Opening with FileShare.None fails with IOException while the
                                // file is open elsewhere. Such files, like any other failure,
                                // count as MaxValue and so do not pull the next run earlier.
                                using (File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                                {
                                    // can be opened only for reading. It's OK, first access date can't change
                                }
                            }
                            catch (IOException)
                            {
                                // document can't be opened now. It's not a problem, last access date can't change.
                                return DateTime.MaxValue;
                            }

                            return File.GetLastAccessTimeUtc(filePath);
                        }
                        catch
                        {
                            return DateTime.MaxValue;
                        }
                    }
                ).Min();
            // Example: a NotActual minimum of 5 days ago and a deleted-list file last accessed 8
            // days ago give 8 days ago, which the base then adds EchoRetention to.
            return minNotActual < minInDeleted ? minNotActual : minInDeleted;
        }
    }
}
