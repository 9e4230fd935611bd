/*
 * General strategy for saving a new file or folder as not synchronized, with no user notification.
 * The two Initialize overloads differ only in where the parent's envelope and user ids come from:
 * a parent SyncItem or a parent NdContainer. Both accept an optional old relative path. The base
 * Execute uses it, for a folder, to enqueue creation actions for everything below it.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.NewItem
{
	using DAL;
	using DAL.Models;
	using AbstractEntity;
	using Models;

	public class NewUnsyncItemPushActionStrategy : PersistNewUnsyncItemPushActionStrategyBase
	{
		#region Constructors

		public NewUnsyncItemPushActionStrategy(IFileInfoHelper fileInfoHelper,
			IPathHelper pathHelper,
			IAlternateDataStreamManager alternateDataStreamManager,
			IEnvironmentHelper environmentHelper,
			IPushSynchronizer pushSynchronizer)
			: base(fileInfoHelper, pathHelper, alternateDataStreamManager, environmentHelper, pushSynchronizer)
		{
		}

		#endregion

		#region Public methods

		public NewUnsyncItemPushActionStrategy Initialize(
			string itemRelativePath,
			SyncItem parentContainerSyncItem,
			bool isItemContainer,
			INdSyncStorage ndSyncStorage,
			string itemOldRelativePath = null)
		{
			Initialize(itemRelativePath, isItemContainer, parentContainerSyncItem.EnvelopeId, parentContainerSyncItem.UserId, ndSyncStorage,
				itemOldRelativePath);

			return this;
		}

		public NewUnsyncItemPushActionStrategy Initialize(
			string itemRelativePath,
			NdContainer parentNdContainer,
			bool isItemContainer,
			INdSyncStorage ndSyncStorage,
			string itemOldRelativePath = null)
		{
			Initialize(itemRelativePath, isItemContainer, parentNdContainer.EnvelopeId, parentNdContainer.UserId, ndSyncStorage,
				itemOldRelativePath);

			return this;
		}

		#endregion

		#region Overrides of PersistNewUnsyncItemPushActionStrategyBase

		/// <summary>
		/// Left empty, so Execute goes straight to saving the item without any balloon or log
		/// entry.
		/// </summary>
		protected override void ShowNotification()
		{
		}

		/// <summary>
		/// Passes the same four flags as the base result plus a fifth true argument.
		/// </summary>
		protected override PushActionResult GetExecutedPushActionResult()
		{
			return new PushActionResult(false, true, false, true, true);
		}

		#endregion
	}
}
