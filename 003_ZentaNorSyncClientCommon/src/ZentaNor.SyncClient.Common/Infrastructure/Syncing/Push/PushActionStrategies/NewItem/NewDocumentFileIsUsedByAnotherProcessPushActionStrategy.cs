/*
 * Defers a new document that another process has open, instead of pushing it. Execute builds an
 * entry for the file and user through the factory's retry-create method and registers it with the
 * opened-documents manager. Initialize must be called first, because Execute reads the path and
 * user id it stores. The strategy does no file or storage work itself and returns the same result,
 * with both flags true, on every call.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.NewItem
{
	using System.Threading;

	using Syncing.OpenedDocumentsManager;
	using Syncing.OpenedDocumentsManager.Factories;
	using Syncing.Push;
	using Syncing.Push.Models;

	public class NewDocumentFileIsUsedByAnotherProcessPushActionStrategy : IPushActionStrategy
	{
		#region Private members

		private readonly IOpenedDocumentFactory openedDocumentFactory;
		private readonly IOpenedDocumentsManager openedDocumentsManager;

		private string fileFullPath;
		private string userId;

		#endregion

		#region Constructors

		public NewDocumentFileIsUsedByAnotherProcessPushActionStrategy(IOpenedDocumentFactory openedDocumentFactory,
			IOpenedDocumentsManager openedDocumentsManager)
		{
			this.openedDocumentFactory = openedDocumentFactory;
			this.openedDocumentsManager = openedDocumentsManager;
		}

		#endregion

		#region Public methods

		public NewDocumentFileIsUsedByAnotherProcessPushActionStrategy Initialize(string fileFullPath, string userId)
		{
			this.fileFullPath = fileFullPath;
			this.userId = userId;

			return this;
		}

		#endregion

		#region Implementation of IPushActionStrategy

		public PushActionResult Execute(CancellationToken token = default(CancellationToken))
		{
			var openedDocument = openedDocumentFactory.GetRetryCreateOpenedDocument(fileFullPath, userId);
			openedDocumentsManager.AddOpenedDocument(openedDocument);

			return new PushActionResult(true, true);
		}

		#endregion
	}
}
