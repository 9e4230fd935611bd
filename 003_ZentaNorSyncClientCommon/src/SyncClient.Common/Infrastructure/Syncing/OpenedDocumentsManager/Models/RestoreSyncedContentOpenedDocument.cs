/*
 * Tracks a synced document so that its content is restored through ISyncItemRestorer once it is
 * closed. Initialize records the item's key, file-system path and EnvelopeId. Later calls look the
 * item up again by key in a freshly opened storage, so they act on its current state rather than
 * on the SyncItem that was passed in.
 */
using System;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager.Models
{
	public class RestoreSyncedContentOpenedDocument : IOpenedDocument
	{
		private readonly IPathHelper pathHelper;
		private readonly INdSyncStorageProvider ndSyncStorageProvider;
		private readonly ISyncItemRestorer syncItemRestorer;

		private Guid documentSyncItemKey;

		public string FileFullPath { get; set; }
		public string DocumentId { get; set; }

		public RestoreSyncedContentOpenedDocument(IPathHelper pathHelper,
			                                      INdSyncStorageProvider ndSyncStorageProvider,
			                                      ISyncItemRestorer syncItemRestorer)
		{
			this.pathHelper = pathHelper;
			this.ndSyncStorageProvider = ndSyncStorageProvider;
			this.syncItemRestorer = syncItemRestorer;
		}

		public RestoreSyncedContentOpenedDocument Initialize(SyncItem documentSyncItem)
		{
			documentSyncItemKey = documentSyncItem.Key;
			FileFullPath = pathHelper.GetFileSystemFullPath(documentSyncItem.RelativePath);
			DocumentId = documentSyncItem.EnvelopeId;

			return this;
		}

		public string GetActualFileFullPath()
		{
			using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
			{
				var documentSyncItem = ndSyncStorage.SyncItems.Find(documentSyncItemKey);
				// An item that no longer exists yields an empty string, which the manager's
				// existence check treats as a missing document.
				return documentSyncItem == null ? string.Empty : pathHelper.GetFileSystemFullPath(documentSyncItem.RelativePath);
			}
		}

		public void OnCloseAction()
		{
			using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
			{
				var documentSyncItem = ndSyncStorage.SyncItems.Find(documentSyncItemKey);
				// With the item gone there is nothing to restore, so closing does nothing.
				if (documentSyncItem == null)
					return;

				syncItemRestorer.RestoreDocument(documentSyncItem, ndSyncStorage, true);
			}
		}
	}
}
