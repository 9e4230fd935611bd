/*
 * Opened-document tracker whose save hook stores the item as a document copy through
 * IUpdateConflictSolver. The base class runs the hook when the document closes, before it restores
 * the item.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager.Models
{
	public class SaveAsDocumentCopyOpenedDocument : SaveAsDocumentCopyOpenedDocumentBase
	{
		private readonly IUpdateConflictSolver updateConflictSolver;

		public SaveAsDocumentCopyOpenedDocument(IPathHelper pathHelper,
                                                INdSyncStorageProvider ndSyncStorageProvider,
                                                ISyncItemRestorer syncItemRestorer,
                                                IUpdateConflictSolver updateConflictSolver)
			: base(pathHelper, ndSyncStorageProvider, syncItemRestorer)
		{
			this.updateConflictSolver = updateConflictSolver;
		}

		protected override void SaveAsDocumentCopy(SyncItem documentSyncItem)
		{
			// Called inside the base OnCloseAction's try block. If this throws, the restore is
			// skipped, but storage changes are still saved.
			updateConflictSolver.SaveAsDocumentCopy(documentSyncItem);
		}
	}
}
