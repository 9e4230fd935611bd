/*
 * Runs the cleanup pass for folders whose files are tracked as database records. Each pass asks
 * the subclass for candidate records, deletes each record's file and then the record, and books
 * the next pass at the oldest remaining date plus EchoRetention days. Subclasses supply the
 * candidate query, the removal rule, the file path, a step run before deletion and the record
 * delete. RemoveDocument is public, so a single record can also be removed outside a scheduled
 * pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.Client.Common.Interfaces;

namespace ZentaNor.Client.BusinessLogic
{
    public abstract class BaseFolderWithTrackedDocumentsCleaner<T> : BaseFolderCleaner, IFolderWithTrackedDocumentsCleaner<T>
    {
        private readonly IExceptionLogger exceptionLogger;
        private readonly IFileInfoHelper fileInfoHelper;

        protected IEchoingDataAdapter DataAdapter { get; private set; }

        protected IEchoingSettings EchoingSettings { get; private set; }

        protected abstract void CopyDocumentToBackupBeforeRemoving(T echoInfo);

        protected abstract IEnumerable<T> GetFilesToRemove();

        protected abstract bool CheckIfDocumentCanBeRemoved(T echoInfo);

        protected abstract string GetFilePath(T echoInfo);

        protected abstract void DeleteDocumentFromDataBase(T echoInfo);

        protected abstract DateTime GetMinDateToRemoveFile();

        public BaseFolderWithTrackedDocumentsCleaner(IExceptionLogger exceptionLogger,
            IFileInfoHelper fileInfoHelper,
            IEchoingDataAdapter dataAdapter,
            IEchoingSettings echoingSettings,
            IFolderCleaningSettings folderCleaningSettings,
            IScheduler asyncSchedulerInstance)
            : base(folderCleaningSettings, asyncSchedulerInstance)
        {
            this.exceptionLogger = exceptionLogger;
            this.fileInfoHelper = fileInfoHelper;
            DataAdapter = dataAdapter;
            EchoingSettings = echoingSettings;
        }

        public void RemoveDocument(T documentToRemove)
        {
            // The subclass rule is checked again here, so a record returned by the query but not
            // yet expired is left alone.
            if (!CheckIfDocumentCanBeRemoved(documentToRemove))
            {
                return;
            }
            var localFileName = GetFilePath(documentToRemove);
            // A record whose file is already gone is deleted from the database straight away.
            if (fileInfoHelper.Exists(localFileName))
            {
                CopyDocumentToBackupBeforeRemoving(documentToRemove);
                // A file that disappears between the existence check and this point is only
                // traced, and the delete below still runs.
                try
                {
                    fileInfoHelper.ResetReadOnlyAttribute(localFileName);
                }
                catch (FileNotFoundException ex)
                {
                    TracingHelper.WriteIfEnabled("RemoveDocument: Unable to reset read only attributes RemoveDocument: {0}{1}{2}",
                                                 localFileName,
                                                 Environment.NewLine,
                                                 ex);
                }
                // The delete is wrapped with a retry count of 3. The record is removed only when
                // this reports success, so a file that could not be deleted keeps its record for a
                // later pass.
                if (ExceptionHelper.SafeRetryIfFileLocked(()=>File.Delete(localFileName), 3))
                {
                    DeleteDocumentFromDataBase(documentToRemove);
                }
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
                // A missing or unset folder ends the pass early, but the finally block still books
                // the next pass.
                if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
                {
                    return;
                }
                // TakeWhile stops pulling candidates once cancellation is requested, leaving the
                // rest for a later pass.
                foreach (var documentToRemove in GetFilesToRemove().TakeWhile(fileName => !token.IsCancellationRequested))
                {
                    try
                    {
                        RemoveDocument(documentToRemove);
                    }
                    catch (Exception ex)
                    {
                        exceptionLogger.Log(ex);
                        // An error on one document is logged and the loop moves on, except for a
                        // database access error, which ends the loop.
                        if (DataAdapter.IsDataBaseAccessException(ex))
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e);
            }
            finally
            {
                // For example, an oldest date 3 days ago with a retention of 7 gives a due time 4
                // days from now. DateTime.MaxValue passes through unchanged, and the timer is then
                // dropped.
                var minDateToRemoveFile = GetMinDateToRemoveFile();
                var dueTime = minDateToRemoveFile == DateTime.MaxValue ? DateTime.MaxValue : minDateToRemoveFile.AddDays(EchoingSettings.EchoRetention);
                StartRemoveFilesByTimer(dueTime, true);
            }
        }
    }
}
