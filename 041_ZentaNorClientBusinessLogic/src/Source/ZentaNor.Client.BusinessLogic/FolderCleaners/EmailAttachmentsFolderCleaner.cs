/*
 * Cleans a folder by age alone, with no database records. Each pass walks every file and
 * subdirectory beneath the folder. It deletes files last written, and empty directories created,
 * more than 61 minutes ago, and remembers the oldest item it kept. The next pass is booked 61
 * minutes after that item, or none is booked when nothing was kept. Errors on single items are
 * logged and skipped, and the next pass is still booked when the walk itself fails.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;

namespace ZentaNor.Client.BusinessLogic
{
    public class EmailAttachmentsFolderCleaner : BaseFolderCleaner
    {
        /// <summary>
        /// Age in minutes after which an item may go. The same value is added to the oldest kept
        /// item when booking the next pass.
        /// </summary>
        public const int ATTACHMENTS_LIFE_TIME_MINUTES = 61;

        private readonly IExceptionLogger exceptionLogger;
        private readonly IFileInfoHelper fileInfoHelper;        
        private const string SEARCH_ALL = "*";

        public EmailAttachmentsFolderCleaner(IExceptionLogger exceptionLogger, 
                                             IFileInfoHelper fileInfoHelper,
                                             IFolderCleaningSettings folderCleaningSettings, 
                                             IScheduler asyncSchedulerInstance)
            : base(folderCleaningSettings, asyncSchedulerInstance)
        {
            this.exceptionLogger = exceptionLogger;
            this.fileInfoHelper = fileInfoHelper;
        }

        protected override void RemoveExpiredFiles(CancellationToken token, string folderPath)
        {
            // Oldest UTC time among items kept in this pass; DateTime.MaxValue means nothing was
            // kept.
            DateTime nextDueFileTimeUtc = DateTime.MaxValue;
            try
            {
                if (string.IsNullOrEmpty(folderPath) || !System.IO.Directory.Exists(folderPath))
                {
                    return;
                }
                // Both sequences are lazy: times and the emptiness test are read only when each
                // item is reached, and TakeWhile stops either walk on cancellation.
                var fileEnumerator = System.IO.Directory.EnumerateFiles(folderPath, SEARCH_ALL, System.IO.SearchOption.AllDirectories)
                    .TakeWhile(_ => !token.IsCancellationRequested)
                    .Select(file => new
                    {
                        Path = file,
                        CheckTimeUtc = fileInfoHelper.GetLastWriteTimeUtc(file),
                        CanBeDeleted = true,
                        RemoveAction = new Action<string>(ExceptionHelper.DeleteFileSafe)
                    });
                // Concat walks directories only after all files, so a directory emptied of old
                // files earlier in this pass tests as empty here. A directory's age is its
                // creation time.
                var directoryEnumerator = System.IO.Directory.EnumerateDirectories(folderPath, SEARCH_ALL, System.IO.SearchOption.AllDirectories)
                    .TakeWhile(_ => !token.IsCancellationRequested)
                    .Select(directory => new
                    {
                        Path = directory,
                        CheckTimeUtc = System.IO.Directory.GetCreationTimeUtc(directory),
                        CanBeDeleted = !System.IO.Directory.EnumerateFileSystemEntries(directory).Any(),
                        RemoveAction = new Action<string>(System.IO.Directory.Delete)
                    });

                // At 12:00 UTC, the cutoff is 10:59 UTC, and only items older than that qualify.
                var dateLimit = DateTime.UtcNow.AddMinutes(-ATTACHMENTS_LIFE_TIME_MINUTES);
                foreach (var item in fileEnumerator.Concat(directoryEnumerator))
                {
                    try
                    {
                        // An item that is too young is kept, and so is an old directory that is
                        // not empty. Both can lower the next due time; an old non-empty directory
                        // yields a due time already past, which the base class turns into now plus
                        // ExpirationCheckInterval.
                        if (item.CheckTimeUtc < dateLimit && item.CanBeDeleted)
                        {
                            item.RemoveAction(item.Path);
                        }
                        else if (item.CheckTimeUtc < nextDueFileTimeUtc)
                        {
                            nextDueFileTimeUtc = item.CheckTimeUtc;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on one item is logged and the walk goes on with the next.
                        exceptionLogger.Log(ex);
                    }
                }
            }
            catch (Exception e)
            {
                exceptionLogger.Log(e);
            }
            finally
            {
                // An oldest kept item written at 12:30 UTC gives a due time 61 minutes later, at
                // 13:31 UTC expressed in local time.
                var dueTime = nextDueFileTimeUtc == DateTime.MaxValue ? DateTime.MaxValue : nextDueFileTimeUtc.ToLocalTime().AddMinutes(ATTACHMENTS_LIFE_TIME_MINUTES);
                StartRemoveFilesByTimer(dueTime, true);
            }
        }
    }
}
