/*
 * Declares restoring documents and containers, reverting file and folder names, turning a shortcut
 * back into a document, and marking items or containers for creation on the next sync. Container
 * restore and folder name revert each come in SyncItem and NdContainer overloads.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
	public interface ISyncItemRestorer
	{
		/// <summary>
		/// The caller must decide beforehand whether the document file exists and pass that as
		/// doesDocumentFileExist.
		/// </summary>
		void RestoreDocument(SyncItem documentSyncItem, INdSyncStorage ndSyncStorage, bool doesDocumentFileExist);
		void RestoreContainer(SyncItem containerSyncItem, INdSyncStorage ndSyncStorage);
		void RestoreContainer(NdContainer folderNdContainer, INdSyncStorage ndSyncStorage);
		void RevertFileName(SyncItem documentSyncItem, string documentFileCurrentName);
		void RevertFolderName(SyncItem containerSyncItem, string containerFolderCurrentName, INdSyncStorage ndSyncStorage);
		void RevertFolderName(NdContainer folderNdContainer, string containerFolderCurrentName, INdSyncStorage ndSyncStorage);
		void RevertShortcutToDocument(SyncItem documentShortcutSyncItem, SyncItem originalDocumentSyncItem, INdSyncStorage ndSyncStorage);
		void CreateItemOnNextSync(SyncItem syncItem, INdSyncStorage ndSyncStorage);
		void CreateContainerOnNextSync(NdContainer ndContainer, INdSyncStorage ndSyncStorage);
	}
}
