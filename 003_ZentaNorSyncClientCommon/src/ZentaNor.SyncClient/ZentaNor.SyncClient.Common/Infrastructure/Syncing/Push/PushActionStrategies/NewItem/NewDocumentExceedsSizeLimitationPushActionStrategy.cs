/*
 * Handles a newly found document that is over the size limit. The base class records it as a not
 * synchronized item instead of uploading it, and the user gets a warning balloon. Initialize
 * always marks the item as a file and copies the envelope and user ids from the parent container's
 * sync item. PersistNotSyncedItem is not overridden, so the stored item is left exactly as the
 * base save returns it.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.NewItem
{
	using System.IO;

	using DAL;
	using DAL.Models;
	using AbstractEntity;
	using Properties;

	public class NewDocumentExceedsSizeLimitationPushActionStrategy : PersistNewUnsyncItemPushActionStrategyBase
	{
		#region Private members

		private readonly INotificationProvider notificationProvider;

		#endregion

		#region Constructors

		public NewDocumentExceedsSizeLimitationPushActionStrategy(INotificationProvider notificationProvider,
			IPathHelper pathHelper,
			IFileInfoHelper fileInfoHelper,
			IAlternateDataStreamManager alternateDataStreamManager,
			IEnvironmentHelper environmentHelper,
			IPushSynchronizer pushSynchronizer)
			: base(fileInfoHelper, pathHelper, alternateDataStreamManager, environmentHelper, pushSynchronizer)
		{
			this.notificationProvider = notificationProvider;
		}

		#endregion

		#region Public methods

		public NewDocumentExceedsSizeLimitationPushActionStrategy Initialize(string fileRelativePath,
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
			// The balloon is tied to the bare file name; the message format comes from the
			// resources, and false is passed as the last argument.
			var fileName = Path.GetFileName(ItemRelativePath);
			notificationProvider.ShowWarningBalloonMessageForItem(fileName, Resources.FileSizeLimitMessageFormat, false);
		}

		#endregion
	}
}
