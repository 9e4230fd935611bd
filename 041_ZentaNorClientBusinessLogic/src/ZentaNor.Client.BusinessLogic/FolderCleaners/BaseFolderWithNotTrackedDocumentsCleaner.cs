/*
 * Deletes files and empty subdirectories under the folder once they are older than FilesLifeTime
 * minutes, then books the next run for when the oldest remaining item will expire. Files are aged
 * by last write time and directories by creation time. An error on one item is logged and the loop
 * moves on to the next. The finally block always calls StartRemoveFilesByTimer with restart, even
 * after a failure.
 */
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using System;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Threading;

namespace ZentaNor.Client.BusinessLogic.FolderCleaners
{
	public abstract class BaseFolderWithNotTrackedDocumentsCleaner : BaseFolderCleaner
	{
		private readonly IExceptionLogger exceptionLogger;
		private readonly IFileInfoHelper fileInfoHelper;
		private const string SearchAll = "*";

		#region Constructor

		protected abstract int FilesLifeTime { get; }

		public BaseFolderWithNotTrackedDocumentsCleaner(
			IExceptionLogger exceptionLogger,
			IFileInfoHelper fileInfoHelper,
			IFolderCleaningSettings folderCleaningSettings,
			IScheduler asyncSchedulerInstance)
			: base(folderCleaningSettings, asyncSchedulerInstance)
		{
			this.exceptionLogger = exceptionLogger;
			this.fileInfoHelper = fileInfoHelper;
		}

		#endregion Constructor

		#region Overrides

		protected override void RemoveExpiredFiles(CancellationToken token, string folderPath)
		{
			// Stays MaxValue when no item remains to wait for, which makes StartRemoveFilesByTimer
			// clear the timer.
			DateTime nextCheckTimeUtc = DateTime.MaxValue;

			try
			{
				if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
				{
					return;
				}

				// Both sequences are lazy and stop yielding as soon as the token is cancelled.
				var filesToRemove = Directory
					.EnumerateFiles(folderPath, SearchAll, SearchOption.AllDirectories)
					.TakeWhile(_ => !token.IsCancellationRequested)
					.Select(@file => new
					{
						Path = @file,
						CheckTimeUtc = fileInfoHelper.GetLastWriteTimeUtc(@file),
						CanBeDeleted = true,
						RemoveAction = (Action<string>)ExceptionHelper.DeleteFileSafe
					});
				// Because Concat is lazy, the directories are listed and tested for emptiness only
				// after every file has been handled, so a directory emptied in this pass can also
				// go in this pass.
				var directoriesToRemove = Directory
					.EnumerateDirectories(folderPath, SearchAll, SearchOption.AllDirectories)
					.TakeWhile(_ => !token.IsCancellationRequested)
					.Select(directory => new
					{
						Path = directory,
						CheckTimeUtc = Directory.GetCreationTimeUtc(directory),
						CanBeDeleted = !Directory.EnumerateFileSystemEntries(directory).Any(),
						RemoveAction = (Action<string>)Directory.Delete
					});

				// Cutoff time: anything dated before it has outlived FilesLifeTime.
				DateTime now = DateTime.UtcNow.AddMinutes(-this.FilesLifeTime);
				foreach (var itemInfo in filesToRemove.Concat(directoriesToRemove))
				{
					try
					{
						if (itemInfo.CheckTimeUtc < now && itemInfo.CanBeDeleted)
						{
							itemInfo.RemoveAction(itemInfo.Path);
						}
						else if (itemInfo.CheckTimeUtc < nextCheckTimeUtc)
						{
							nextCheckTimeUtc = itemInfo.CheckTimeUtc;
						}
					}
					catch (Exception e)
					{
						exceptionLogger.Log(e);
					}
				}
			}
			catch (Exception e)
			{
				exceptionLogger.Log(e);
			}
			finally
			{
				// Example: if the oldest remaining item is dated 12:00 UTC and FilesLifeTime is
				// 60, the next run is requested for 13:00 local time, and the base class then adds
				// ExpirationCheckInterval.
				var nextRunLocalTime = nextCheckTimeUtc == DateTime.MaxValue
					? DateTime.MaxValue
					: nextCheckTimeUtc.ToLocalTime().AddMinutes(this.FilesLifeTime);
				this.StartRemoveFilesByTimer(nextRunLocalTime, true);
			}
		}

		#endregion Overrides
	}
}
