/*
 * Builds the various opened-document trackers. Each method resolves a concrete tracker type from
 * the Unity container, which supplies its constructor dependencies. It then calls that type's
 * Initialize with the given path and user, or with the given sync item, and returns the result as
 * IOpenedDocument.
 */
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager.Models;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.OpenedDocumentsManager.Factories
{
	public class OpenedDocumentFactory : IOpenedDocumentFactory
	{
		private readonly IUnityContainer unityContainer;

		public OpenedDocumentFactory(IUnityContainer unityContainer)
		{
			this.unityContainer = unityContainer;
		}

	    public IOpenedDocument GetRetryCreateOpenedDocument(string fileFullPath, string userId)
        {
            // Initialize returns the same instance, so one expression both configures and returns
            // the object. The four SyncItem-based methods follow the same pattern and differ only
            // in the type they resolve.
            return unityContainer.Resolve<RetryCreateOpenedDocument>()
                                 .Initialize(fileFullPath, userId);
        }

		public IOpenedDocument GetSaveAsUnsavedDocumentOpenedDocument(SyncItem documentSyncItem)
		{
			return unityContainer.Resolve<SaveAsUnsavedDocumentOpenedDocument>()
								 .Initialize(documentSyncItem);
		}

		public IOpenedDocument GetSaveAsDocumentCopyOpenedDocument(SyncItem documentSyncItem)
		{
			return unityContainer.Resolve<SaveAsDocumentCopyOpenedDocument>()
								 .Initialize(documentSyncItem);
		}

		public IOpenedDocument GetSaveAsDocumentUnofficialVersionCopyOpenedDocument(SyncItem documentSyncItem)
		{
			return unityContainer.Resolve<SaveAsDocumentUnofficialVersionCopyOpenedDocument>()
								 .Initialize(documentSyncItem);
		}

		public IOpenedDocument GetRestoreSyncedContentOpenedDocument(SyncItem documentSyncItem)
		{
			return unityContainer.Resolve<RestoreSyncedContentOpenedDocument>()
								 .Initialize(documentSyncItem);
		}
	}
}
