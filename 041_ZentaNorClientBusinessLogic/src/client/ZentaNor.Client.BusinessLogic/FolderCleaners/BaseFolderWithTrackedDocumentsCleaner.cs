/*
 * Defines the shared removal path for cleaners whose files are also recorded in a store. A
 * subclass supplies which records are due, whether one may go, the file path, a backup step, how
 * the record is deleted and the earliest date that drives the next run. RemoveExpiredFiles walks
 * the due records and passes each one to RemoveDocument. RemoveDocument backs the file up, clears
 * its read-only flag, deletes it and then drops the record. Whatever happens in that walk, the
 * finally block works out the next removal date and hands it to StartRemoveFilesByTimer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Infrastructure.Tracing;

namespace ZentaNor.Client.BusinessLogic.FolderCleaners
{
    public abstract class BaseFolderWithTrackedDocumentsCleaner<T> : BaseFolderCleaner,
                                                                     IFolderWithTrackedDocumentsCleaner<T>
    {
        private readonly IExceptionLogger exceptionLogger;

        protected abstract void CopyDocumentToBackupBeforeRemoving(T echoInfo);
        protected abstract IEnumerable<T> GetFilesToRemove();
        protected abstract bool CheckIfDocumentCanBeRemoved(T echoInfo);
        protected abstract string GetFilePath(T echoInfo);

        protected abstract void DeleteDocumentFromDataBase(T echoInfo);

        protected abstract DateTime GetMinDateToRemoveFile();
        protected BaseFolderWithTrackedDocumentsCleaner(IExceptionLogger exceptionLogger, IFileInfoHelper fileInfoHelper, IEchoingDataAdapter dataAdapter, IEchoingSettingsAdapter echoingSettingsAdapter, IFolderCleaningSettings folderCleaningSettings, IScheduler asyncSchedulerInstance)
            : base(folderCleaningSettings, asyncSchedulerInstance)
        {
            this.exceptionLogger = exceptionLogger;
            FileInfoHelper = fileInfoHelper;
            DataAdapter = dataAdapter;
            EchoingSettingsAdapter = echoingSettingsAdapter;
        }

        protected IEchoingDataAdapter DataAdapter { get; private set; }
        protected IEchoingSettingsAdapter EchoingSettingsAdapter { get; private set; }
        protected IFileInfoHelper FileInfoHelper { get; private set; }

        public void RemoveDocument(T documentToRemove, bool forceRemove = false, bool forceEchoRecordRemove = false)
        {
            // forceRemove bypasses the subclass check entirely; without it, a record the subclass
            // rejects leaves both the file and the record untouched.
            if (!forceRemove && !CheckIfDocumentCanBeRemoved(documentToRemove)) return;

            var localFileName = GetFilePath(documentToRemove);

            // When the file is already missing, the else branch drops the record directly and no
            // backup or delete is attempted.
            if (FileInfoHelper.Exists(localFileName))
            {
                CopyDocumentToBackupBeforeRemoving(documentToRemove);

                try
                {
                    FileInfoHelper.ResetReadOnlyAttribute(localFileName);
                }
                catch (FileNotFoundException fileNotFoundException)
                {
                    // The file can disappear between Exists and this call; that case is only
                    // traced, and deletion still goes ahead.
                    TracingHelper.WriteIfEnabled(
                        "RemoveDocument: Unable to reset read only attributes RemoveDocument: {0}{1}{2}", localFileName,
                        Environment.NewLine, fileNotFoundException);
                }

                var result = ExceptionHelper.SafeRetryIfFileLocked(() => File.Delete(localFileName));

                // Unless forceEchoRecordRemove is set, the record is removed only when the delete
                // helper returns true, so a file that could not be deleted keeps its record.
                if (result || forceEchoRecordRemove) DeleteDocumentFromDataBase(documentToRemove);
            }
            else
            {
                DeleteDocumentFromDataBase(documentToRemove);
            }
        }

        protected override void RemoveExpiredFiles(CancellationToken token, string folderPath)
        {
            try
            {
                // This return sits inside the try, so the finally block still reschedules the next
                // run.
                if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath)) return;

                // TakeWhile checks the token before each item, so cancellation stops the walk
                // between documents, never halfway through one.
                foreach (var documentEcho in GetFilesToRemove().TakeWhile(fileName => !token.IsCancellationRequested))
                {
                    try
                    {
                        RemoveDocument(documentEcho);
                    }
                    catch (Exception ex)
                    {
                        exceptionLogger.Log(ex);

                        // A failure on one document is logged and the walk continues, except for a
                        // database access failure, which ends the walk; the finally block still
                        // runs.
                        if (DataAdapter.IsDataBaseAccessException(ex)) break;
                    }
                }
            }
            catch (Exception exception)
            {
                exceptionLogger.Log(exception);
            }
            finally
            {
                var nextFileUsageDate = GetMinDateToRemoveFile();
                // DateTime.MaxValue means nothing is pending and is passed through unchanged,
                // since AddDays on it would throw. Example: an earliest date 10 days ago with
                // EchoRetention 30 gives a next removal 20 days from now.
                var nextRemoveDate = nextFileUsageDate == DateTime.MaxValue
                                         ? DateTime.MaxValue
                                         : nextFileUsageDate.AddDays(EchoingSettingsAdapter.EchoRetention);
                StartRemoveFilesByTimer(nextRemoveDate);
            }
        }
    }
}
