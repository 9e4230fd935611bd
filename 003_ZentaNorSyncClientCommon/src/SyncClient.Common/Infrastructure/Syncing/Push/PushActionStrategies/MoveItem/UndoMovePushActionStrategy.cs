/*
 * Moves a file or folder back from its current path to its previous path, logs the step and tells
 * the user with an error balloon. Initialize must run before Execute: it stores both relative
 * paths and the item kind, and resolves each relative path to a full file-system path through the
 * path helper. Execute logs the undo and checks that the parent directories of both full paths
 * exist. It then moves the item from the new path to the old one and shows the message.
 */
using System.IO;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System.Threading;
using ZentaNor.SyncClient.Common.Properties;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.MoveItem
{
	public class UndoMovePushActionStrategy : IPushActionStrategy
	{
		private readonly INotificationProvider notificationProvider;
		private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
		private readonly IActionLogger actionLogger;
		private readonly IPathHelper pathHelper;
		private string fileRelativePath;
    private string fileOldRelativePath;
    private string fileFullPath;
    private string fileOldFullPath;
    private bool isFile;

		public UndoMovePushActionStrategy(IActionLogger actionLogger, IPathHelper pathHelper, INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper, INotificationProvider notificationProvider)
		{
			this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
			this.actionLogger = actionLogger;
			this.pathHelper = pathHelper;
			this.notificationProvider = notificationProvider;
		}

		public UndoMovePushActionStrategy Initialize(string fileRelativePath, string fileOldRelativePath, bool isFile)
		{
			this.fileRelativePath = fileRelativePath;
			this.fileOldRelativePath = fileOldRelativePath;
      this.isFile = isFile;
			fileFullPath = pathHelper.GetFileSystemFullPath(fileRelativePath);
			fileOldFullPath = pathHelper.GetFileSystemFullPath(fileOldRelativePath);
			return this;
		}

		public PushActionResult Execute(CancellationToken token = default)
		{
			actionLogger.Log(ActionTextHelper.UndoMoveActionFormat, fileOldRelativePath, fileRelativePath);
      // If either parent directory is missing, nothing is moved and the result carries five false
      // flags, but the log line above has still been written.
      if (!pathHelper.DirectoryExists(Path.GetDirectoryName(fileFullPath)) || !pathHelper.DirectoryExists(Path.GetDirectoryName(fileOldFullPath)))
			{
        return new PushActionResult(false, false, false, false, false);
			}
      // The source is the current location and the target is the earlier one, which is what
      // reverses the move.
      ndSyncFileSystemOperationHelper.MoveItem(fileFullPath, fileOldFullPath, isFile, true);
      var fileName = Path.GetFileName(fileFullPath);
			notificationProvider.ShowErrorBalloonMessageForItem(fileName,
        string.Format(Resources.UndoMoveItemMessageFormat, Path.GetFileName(fileRelativePath)), false);
			// This result differs from the early-exit result only in its second flag.
			return new PushActionResult(false, true, false, false, false);
		}
	}
}
