/*
 * Shared base for trackers that run two steps when the document closes: they hand the stored sync
 * item to a subclass save hook, then restore it. Initialize records the item's key, path and
 * EnvelopeId. GetActualFileFullPath and OnCloseAction each open storage again and look the item up
 * by that key. They return empty or do nothing if the item has been removed.
 */
using System;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager.Models
{
	public abstract class SaveAsDocumentCopyOpenedDocumentBase : IOpenedDocument
	{
		private readonly IPathHelper pathHelper;
		private readonly INdSyncStorageProvider ndSyncStorageProvider;
		private readonly ISyncItemRestorer syncItemRestorer;

		private Guid documentSyncItemKey;

		public virtual string FileFullPath { get; set; }
		public virtual string DocumentId { get; set; }

		protected SaveAsDocumentCopyOpenedDocumentBase(IPathHelper pathHelper,
            INdSyncStorageProvider ndSyncStorageProvider, ISyncItemRestorer syncItemRestorer)
		{
			this.pathHelper = pathHelper;
			this.ndSyncStorageProvider = ndSyncStorageProvider;
			this.syncItemRestorer = syncItemRestorer;
        }

        public virtual SaveAsDocumentCopyOpenedDocumentBase Initialize(SyncItem documentSyncItem)
		{
			documentSyncItemKey = documentSyncItem.Key;
			FileFullPath = pathHelper.GetFileSystemFullPath(documentSyncItem.RelativePath);
			DocumentId = documentSyncItem.EnvelopeId;

			return this;
		}

		public virtual string GetActualFileFullPath()
		{
			using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
			{
				var documentSyncItem = ndSyncStorage.SyncItems.Find(documentSyncItemKey);
				// An empty string for a removed item makes the manager drop the entry without
				// running its close action.
				return documentSyncItem == null ? string.Empty : pathHelper.GetFileSystemFullPath(documentSyncItem.RelativePath);
			}
		}

		public void OnCloseAction()
		{
			using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
			{
				var documentSyncItem = ndSyncStorage.SyncItems.Find(documentSyncItemKey);
				if (documentSyncItem == null)
					return;

				// The hook runs before the restore, so a hook that throws prevents the restore.
				// SaveChanges in finally persists whatever the hook or restorer changed on this
				// storage instance either way, and any exception then propagates to the caller.
				try
				{
					SaveAsDocumentCopy(documentSyncItem);
					syncItemRestorer.RestoreDocument(documentSyncItem, ndSyncStorage, false);
				}
				finally
				{
					ndSyncStorage.SaveChanges();
				}
			}
		}

        protected abstract void SaveAsDocumentCopy(SyncItem documentSyncItem);
    }
}
