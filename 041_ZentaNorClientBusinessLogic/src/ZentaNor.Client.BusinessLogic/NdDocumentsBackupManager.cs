/*
 * Copies documents and attachments into a per-user backup folder when they hold local changes,
 * reserving a unique file name for each copy and recording it in the local stores. Start creates
 * the work and backup folders and starts the folder cleaner with a cancellation token, and Stop
 * cancels and releases them. BackupFileIfHasNotUploadedChanges compares the file's current write
 * ticks with the recorded write and backup write ticks to decide whether to copy, reuse the
 * existing backup or only notify. Each new copy reschedules backup cleanup by the retention
 * setting and may push a MovedToBackup notification and a Splunk event.
 */
using System;
using System.IO;
using System.Threading;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Contracts.Models.Splunk;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Rest.Contracts.Enums;
using ZentaNor.Rest.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using JournalHelper = ZentaNor.Client.Common.Contracts.Infrastructure.JournalHelper;
using FileNameNormalization = ZentaNor.Client.Common.Contracts.Infrastructure.FileNameNormalization;

namespace ZentaNor.Client.BusinessLogic
{
    public class NdDocumentsBackupManager : INdDocumentsBackupManager
    {
        private readonly IEchoingDataAdapter dataAdapter;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IEventStream globalEvents;
        private readonly IFileInfoHelper fileInfoHelper;
        private readonly IDocumentStatusesAdapter documentStatusesAdapter;
        private readonly IFolderCleaner backupFolderCleaner;
        private readonly IEchoingSettingsAdapter echoingSettingsAdapter;
        private readonly ISplunkEventsPublisher splunkEventsPublisher;
        private readonly IEchoingSettings echoingSettings;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly IEchoingAttachmentsDataAdapter echoingAttachmentsDataAdapter;

        /// <summary>
        /// Set by Start; CurrentBackupFolderPath and every current-user backup depend on Start
        /// having run first.
        /// </summary>
        private string backupFolder;
        /// <summary>
        /// Set by Start and stored with the backup data, while journal records and backup-tick
        /// updates use echoInfo.UserId instead.
        /// </summary>
        private string userId;

        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Makes the free-name check and the placeholder creation in CreateUniqueBackupFileInFolder
        /// one step for all callers of this instance.
        /// </summary>
        private readonly object backupFolderlocker = new object();

        public NdDocumentsBackupManager(
            IEchoingDataAdapter dataAdapter,
            IExceptionLogger exceptionLogger,
            IEventStream globalEvents,
            IFileInfoHelper fileInfoHelper,
            IDocumentStatusesAdapter documentStatusesAdapter,
            IFolderCleaner backupFolderCleaner,
            IEchoingSettingsAdapter echoingSettingsAdapter,
            ISplunkEventsPublisher splunkEventsPublisher,
            IEchoingSettings echoingSettings,
            IEnvironmentHelper environmentHelper,
            IEchoingAttachmentsDataAdapter echoingAttachmentsDataAdapter)
        {
            this.dataAdapter = dataAdapter;
            this.exceptionLogger = exceptionLogger;
            this.globalEvents = globalEvents;
            this.fileInfoHelper = fileInfoHelper;
            this.documentStatusesAdapter = documentStatusesAdapter;
            this.backupFolderCleaner = backupFolderCleaner;
            this.echoingSettingsAdapter = echoingSettingsAdapter;
            this.echoingSettings = echoingSettings;
            this.environmentHelper = environmentHelper;
            this.splunkEventsPublisher = splunkEventsPublisher;
            this.echoingAttachmentsDataAdapter = echoingAttachmentsDataAdapter;
        }

        public string CurrentBackupFolderPath
        {
            get { return backupFolder; }
        }

        public void Start(string workFolder, string currentUserId)
        {
            userId = currentUserId;
            FileSystemPathsProvider.CreateDirectoryIfNotExist(workFolder);
            backupFolder = FileSystemPathsProvider.CreateDirectoryIfNotExist(workFolder, "backup");

            // A fresh token source for each Start lets Stop cancel the cleaner's work for this
            // session only.
            cancellationTokenSource = new CancellationTokenSource();
            backupFolderCleaner.Start(backupFolder, currentUserId, cancellationTokenSource.Token);
        }

        public void Stop()
        {
            // Cancels before stopping the cleaner so that running work sees the token; clearing
            // the field afterwards lets Stop run twice and Start run again.
            cancellationTokenSource?.Cancel();
            backupFolderCleaner.Stop();
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Dispose();
                cancellationTokenSource = null;
            }
        }

        public string BackupFileIfHasNotUploadedChanges(DocumentEchoInfo echoInfo, bool pushNotificationIfBackedUp, bool notifyIfBackupFileExists = false)
        {
            var sourceFileFullName = echoInfo.LocalFileName;
            // A missing source file is journaled as failed and yields null instead of a path.
            if (!fileInfoHelper.Exists(sourceFileFullName))
            {
                JournalHelper.AddRecord("Copy to backup", echoInfo.UserId, echoInfo.Id, echoInfo.Version, echoInfo.LocalFileName, new OperationResult("Cannot find source file", OperationStatus.Failed));
                TracingHelper.WriteIfEnabled("Source file for backup has not found: " + sourceFileFullName);
                return null;
            }

            var backupPath = echoInfo.BackupFileName;
            var lastWriteTicks = fileInfoHelper.GetLastWriteTimeTicksUtc(sourceFileFullName);
            // Unchanged write ticks mean there is nothing to back up, so the recorded
            // BackupFileName is returned as it is.
            if (echoInfo.WriteTicks != lastWriteTicks)
            {
                // A new copy is made when the last backup was taken at a different write or its
                // file is gone; for example, WriteTicks 100, file now 150 and BackupWriteTicks 120
                // makes a copy, while BackupWriteTicks 150 with the file present reuses it.
                if (echoInfo.BackupWriteTicks != lastWriteTicks ||
                    !fileInfoHelper.Exists(backupPath))
                {
                    var originalFileName = FileNameNormalization.GetFileNameWithoutIdAndVersion(sourceFileFullName);
                    backupPath = CreateUniqueBackupFileForCurrentUser(originalFileName);

                    documentStatusesAdapter.SaveBackupData(echoInfo.Id, echoInfo.Version, this.userId, DateTime.UtcNow.Ticks, backupPath, pushNotificationIfBackedUp);
                    // Overwrite is required because CreateUniqueBackupFileForCurrentUser has
                    // already created an empty file at backupPath.
                    fileInfoHelper.Copy(sourceFileFullName, backupPath, true);
                    // Stores the current ticks as the backup's ticks, so the next call on the same
                    // unchanged file takes the reuse branch.
                    dataAdapter.UpdateBackupWriteTicks(echoInfo.UserId, sourceFileFullName, lastWriteTicks, backupPath);

                    StartClearBackupFolderTimer();

                    JournalHelper.AddRecord("Copy to backup", echoInfo.UserId, echoInfo.Id, echoInfo.Version, echoInfo.LocalFileName, new OperationResult(backupPath, OperationStatus.Success));

                    if (pushNotificationIfBackedUp)
                    {
                        exceptionLogger.Process(() => PushMovingToBackupNotification(echoInfo, backupPath));
                    }
                    LogToSplunk(echoInfo);
                }
                else if (echoInfo.BackupWriteTicks == lastWriteTicks && fileInfoHelper.Exists(backupPath) && notifyIfBackupFileExists)
                {
                    exceptionLogger.Process(() => PushMovingToBackupNotification(echoInfo, backupPath));
                    LogToSplunk(echoInfo);
                }
            }

            return backupPath;
        }

        public string CreateUniqueBackupFileForUser(string userId, string fileName)
        {
            // Builds the folder for any user from the configured root, unlike
            // CreateUniqueBackupFileForCurrentUser, which uses the folder set by Start.
            var cacheUserPath = FileSystemPathsProvider.GetUserCacheFolder(FileSystemPathsProvider.GetRootFolder(echoingSettings), userId);
            var backupForCurrentUserPath = FileSystemPathsProvider.CreateDirectoryIfNotExist(cacheUserPath, "backup");
            return CreateUniqueBackupFileInFolder(backupForCurrentUserPath, fileName);
        }


        public string CreateUniqueBackupFileForCurrentUser(string fileName)
        {
            return CreateUniqueBackupFileInFolder(CurrentBackupFolderPath, fileName);
        }

        private void LogToSplunk(DocumentEchoInfo echoInfo)
        {
            if (environmentHelper.IsSplunkTracingEnabled)
            {
                splunkEventsPublisher.LogLocalBackupFileCreated(TargetProcessInfo.GetSnapshot(), GetBackupInfo(echoInfo));
            }
        }

        private string CreateUniqueBackupFileInFolder(string backupFolderPath, string fileName)
        {
            var i = 0;
            string fullName;
            // Tries numbered names from 0 upward until one exists neither on disk nor among
            // database backups; the counter advances before the lock, so a name found taken is not
            // tried again.
            while (true)
            {
                fullName = FileNameNormalization.GetFullLocalFileName(backupFolderPath, fileName, i++);
                lock (backupFolderlocker)
                {
                    if (!fileInfoHelper.Exists(fullName) && !dataAdapter.IsBackupFileExistsInDatabase(fullName))
                    {
                        FileSystemPathsProvider.CreateDirectoryIfNotExist(backupFolderPath);
                        // Creating and closing an empty file reserves the name, so a later call
                        // cannot pick it before the copy is written.
                        File.Create(fullName).NullCheck(stream => stream.Close());
                        break;
                    }
                }
            }

            return fullName;
        }

        public string BackupDocumentAttachment(DocumentAttachmentEchoInfo documentAttachment)
        {
            string sourceFileName = documentAttachment.LocalFileName;

            // Unlike document backups, attachments are copied on every call without a change
            // check, under the name Name.Extension.
            string backupPath = CreateUniqueBackupFileForCurrentUser(documentAttachment.Name + "." + documentAttachment.Extension);
            fileInfoHelper.Copy(sourceFileName, backupPath, true);

            echoingAttachmentsDataAdapter.UpdateAttachmentBackupData(sourceFileName, backupPath);

            StartClearBackupFolderTimer();
            JournalHelper.AddAttachmentRelatedRecord("Copy attachment to backup", documentAttachment.UserId, documentAttachment.DocumentId, documentAttachment.LocalFileName,
                new OperationResult(backupPath, OperationStatus.Success));

            return backupPath;
        }

        public void StartClearBackupFolderTimer()
        {
            // Each backup moves the removal time to now plus BackupRetention days; for example, a
            // retention of 7 sets it one week after this call.
            backupFolderCleaner.StartRemoveFilesByTimer(DateTime.Now.AddDays(echoingSettingsAdapter.BackupRetention));
        }

        private LocalBackupFileCreated GetBackupInfo(DocumentEchoInfo echoInfo)
        {
            // The identifier comes from the attached NdDocumentEchoInfo, otherwise from a database
            // lookup, and stays Unknown if neither has it.
            var ndDocumentIdentifier = "Unknown";
            if (echoInfo.NdDocumentEchoInfo == null)
            {
                var documentEchoInfo = this.dataAdapter.GetNdDocument(echoInfo.Id);
                if (documentEchoInfo != null)
                    ndDocumentIdentifier = documentEchoInfo.Identifier;
            }
            else
                ndDocumentIdentifier = echoInfo.NdDocumentEchoInfo.Identifier;

            return new LocalBackupFileCreated
            {
                EnvelopeId = echoInfo.Id,
                DocumentId = ndDocumentIdentifier,
                Version = echoInfo.Version
            };
        }

        private void PushMovingToBackupNotification(DocumentEchoInfo echoInfo, string backupPath)
        {
            string documentName = null;
            var localFilePath = echoInfo.LocalFileName;
            if (echoInfo.NdDocumentEchoInfo == null)
            {
                var ndDocument = this.dataAdapter.GetNdDocument(echoInfo.Id);
                // Without a document name, no notification is pushed.
                if (ndDocument == null) return;

                documentName = ndDocument.Name;
            }
            else
                documentName = echoInfo.NdDocumentEchoInfo.Name;

            // The message text shows only the backup file name, while BackupFileName carries the
            // full path.
            globalEvents.Push(new DocumentStatusMessage
            {
                Model = new NotifyStatusModel
                {
                    Id = echoInfo.Id,
                    Status = NotificationStatus.MovedToBackup,
                    Name = documentName,
                    Extension = FileNameNormalization.GetFileExtensionWithoutDot(localFilePath),
                    Version = echoInfo.Version,
                    VersionLabel = echoInfo.VersionLabel,
                    IsVersionSpecific = true,
                    IsTopMostWindow = true,
                    Message = string.Format(Properties.Resources.ContentNotUploadedMessage, Path.GetFileName(backupPath)),
                    BackupFileName = backupPath
                }
            });
        }
    }
}
