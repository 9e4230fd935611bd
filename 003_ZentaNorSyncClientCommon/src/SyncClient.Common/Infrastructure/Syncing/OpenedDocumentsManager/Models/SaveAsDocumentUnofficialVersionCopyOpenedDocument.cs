/*
 * Opened-document tracker whose save hook stores the item as an unofficial-version copy through
 * IUpdateConflictSolver. Lookup, restore and saving of changes all come from the shared base
 * class.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager.Models
{
    public class SaveAsDocumentUnofficialVersionCopyOpenedDocument : SaveAsDocumentCopyOpenedDocumentBase
    {
		private readonly IUpdateConflictSolver updateConflictSolver;

		public SaveAsDocumentUnofficialVersionCopyOpenedDocument(IPathHelper pathHelper,
                                                                 INdSyncStorageProvider ndSyncStorageProvider,
                                                                 ISyncItemRestorer syncItemRestorer,
                                                                 IUpdateConflictSolver updateConflictSolver)
			: base(pathHelper, ndSyncStorageProvider, syncItemRestorer)
		{
			this.updateConflictSolver = updateConflictSolver;
		}

		protected override void SaveAsDocumentCopy(SyncItem documentSyncItem)
		{
			// Receives the item as freshly loaded from storage by the base class, not the one
			// passed to Initialize.
			updateConflictSolver.SaveAsDocumentUnofficialVersionCopy(documentSyncItem);
		}
    }
}
