/*
 * Handles a newly found document that is empty. It records the document in storage as a not
 * synchronized item marked with the zero-byte reason and writes a log entry instead of uploading
 * it. Initialize passes false for isItemContainer, since the item is always a file, and takes the
 * envelope and user ids from the parent container's sync item. The base Execute then runs
 * ShowNotification, PersistNotSyncedItem and the rest of its fixed sequence.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.NewItem
{
	using System.IO;

	using DAL;
	using DAL.Models;
	using AbstractEntity;
	using Helpers;

	public class NewDocumentFileIsEmptyPushActionStrategy : PersistNewUnsyncItemPushActionStrategyBase
	{
		#region Private members

		private readonly INotificationProvider notificationProvider;
		private readonly IActionLogger actionLogger;

		#endregion

		#region Constructors

		public NewDocumentFileIsEmptyPushActionStrategy(INotificationProvider notificationProvider,
			IPathHelper pathHelper,
			IFileInfoHelper fileInfoHelper,
			IAlternateDataStreamManager alternateDataStreamManager,
			IActionLogger actionLogger,
			IEnvironmentHelper environmentHelper,
			IPushSynchronizer pushSynchronizer)
			: base(fileInfoHelper, pathHelper, alternateDataStreamManager, environmentHelper, pushSynchronizer)
		{
			this.notificationProvider = notificationProvider;
			this.actionLogger = actionLogger;
		}

		#endregion

		#region Public methods

		public NewDocumentFileIsEmptyPushActionStrategy Initialize(string fileRelativePath,
			SyncItem parentContainerSyncItem,
			INdSyncStorage ndSyncStorage)
		{
			Initialize(fileRelativePath, false, parentContainerSyncItem.EnvelopeId, parentContainerSyncItem.UserId, ndSyncStorage);

			return this;
		}

		#endregion

		#region Overrides of PersistNewUnsyncItemPushActionStrategyBase

		protected override void ShowNotification()
		{
			// Only the file name goes into the log message, not the folder part; for "Docs\\a.txt"
			// this gives "a.txt".
			var zeroByteFileName = Path.GetFileName(ItemRelativePath);
			actionLogger.Log(ActionTextHelper.ZeroByteFileMessageFormat, zeroByteFileName);
		}

		protected override SyncItem PersistNotSyncedItem()
		{
			var unsyncZeroByteFileSyncItem = base.PersistNotSyncedItem();
			// The base save runs first and returns the stored item; only then is the zero-byte
			// reason set on it.
			unsyncZeroByteFileSyncItem.UnsyncReason = UnsyncReasonEntity.ZeroByteFile;

			return unsyncZeroByteFileSyncItem;
		}

		#endregion
	}
}
