/*
 * Variant of the permanent container delete, used after a folder's items have been moved. It
 * forces the delete. If the server call fails, it logs the failure, warns the user with a balloon
 * on the folder and restores the container in local storage through the sync item restorer. The
 * rest of the delete flow is inherited.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies
{
	using System.Collections.Generic;
	using System.Threading;

	using DAL;
	using DAL.Models;
	using Rest.Contracts.Models;
	using AbstractEntity;
	using Helpers;
	using NDSyncStorageSynchronizer.Interfaces;
	using Properties;

	public class DeleteContainerAfterMoveItsItemsOnWebPushActionStrategy : DeleteContainerPermanentlyOnWebPushActionStrategy
	{
		#region Private members

		private readonly ISyncItemRestorer syncItemRestorer;
		private readonly INotificationProvider notificationProvider;
		private readonly IActionLogger actionLogger;

		#endregion

		#region Constructors

		public DeleteContainerAfterMoveItsItemsOnWebPushActionStrategy(
			INdSyncClient ndSyncClient,
			ISyncItemRestorer syncItemRestorer,
			INotificationProvider notificationProvider,
			IActionLogger actionLogger,
			IRecentlySyncedDocumentsAdapter recentlySyncedDocumentsAdapter,
			IContainersToSynchronizeManager containersToSynchronizeManager,
			ISynchronizationFactory<List<SyncItem>> synchronizationFactory)
			: base(ndSyncClient, syncItemRestorer, notificationProvider, actionLogger, recentlySyncedDocumentsAdapter,
				containersToSynchronizeManager, synchronizationFactory)
		{
			this.syncItemRestorer = syncItemRestorer;
			this.notificationProvider = notificationProvider;
			this.actionLogger = actionLogger;
		}

		#endregion

		#region Overrides of DeleteContainerPermanentlyOnWebPushActionStrategy

		/// <summary>
		/// Returns true so the inherited delete always takes its forced path.
		/// </summary>
		protected override bool IsForceDelete => true;

		public override void HandleNotSuccessfulResult(OperationResult notSuccessfulResult, CancellationToken token = default(CancellationToken))
		{
			// Despite its name, this variable holds the container's relative path. It goes into
			// both the log entry and the balloon text, while the balloon itself is attached to the
			// folder's local name.
			var push = ContainerSyncItem.RelativePath;
			actionLogger.Log(ActionTextHelper.DeletingFolderOnServerFailedFormat, push);
			var folderName = ContainerSyncItem.LocalName;
			var errorMessage = string.Format(Resources.DeleteFolderAfterMoveOnServerFailedMessageFormat, push);
			notificationProvider.ShowWarningBalloonMessageForItem(folderName, errorMessage, false);
			syncItemRestorer.RestoreContainer(ContainerSyncItem, NdSyncStorage);
		}

		#endregion
	}
}
