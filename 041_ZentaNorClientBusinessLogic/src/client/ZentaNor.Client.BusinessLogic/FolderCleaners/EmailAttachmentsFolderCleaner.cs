/*
 * Removes untracked email attachment files through the base cleaner, giving it a lifetime of
 * AttachmentsLifeTimeMinutes through FilesLifeTime.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using System.Reactive.Concurrency;
using ZentaNor.Client.Common.Infrastructure;

namespace ZentaNor.Client.BusinessLogic.FolderCleaners
{
    public class EmailAttachmentsFolderCleaner : BaseFolderWithNotTrackedDocumentsCleaner, Common.Interfaces.IEmailFolderCleaner
    {
        /// <summary>
        /// This is sixty plus one, 61; the constant's name gives minutes as the unit.
        /// </summary>
        public const int AttachmentsLifeTimeMinutes = 60 + 1;

        protected override int FilesLifeTime => AttachmentsLifeTimeMinutes;

        public EmailAttachmentsFolderCleaner(IExceptionLogger exceptionLogger, IFileInfoHelper fileInfoHelper, IFolderCleaningSettings folderCleaningSettings, IScheduler asyncSchedulerInstance) 
            : base(exceptionLogger, fileInfoHelper, folderCleaningSettings, asyncSchedulerInstance)
        {}
    }
}
