/*
 * Cleans the documents backup folder, keeping files for the backup retention read from the echoing
 * settings.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using System.Reactive.Concurrency;

namespace ZentaNor.Client.BusinessLogic.FolderCleaners
{
	public class DocumentsBackupFolderCleaner : BaseFolderWithNotTrackedDocumentsCleaner
	{
		private IEchoingSettingsAdapter echoingSettingsAdapter;
		public DocumentsBackupFolderCleaner(
			IExceptionLogger exceptionLogger,
			IFileInfoHelper fileInfoHelper,
			IFolderCleaningSettings folderCleaningSettings,
			IScheduler asyncSchedulerInstance,
			IEchoingSettingsAdapter echoingSettingsAdapter)
			: base(exceptionLogger, fileInfoHelper, folderCleaningSettings, asyncSchedulerInstance)
		{
			this.echoingSettingsAdapter = echoingSettingsAdapter;
		}

		/// <summary>
		/// Converts retention in days to minutes, at 1440 minutes per day. For example, 7 becomes
		/// 10080.
		/// </summary>
		protected override int FilesLifeTime => echoingSettingsAdapter.BackupRetention * 1440;
	}
}
