/*
 * Handles a document already recorded as not synchronized that has changed on disk. Execute only
 * refreshes the sync item's LastModifiedDateUtc from the file's current last-write time and sends
 * nothing to the server. Initialize must run first to set the sync item. Its RelativePath is
 * resolved to a full local path through the path helper before the file time is read.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.UpdateDocument
{
    using System.Threading;

    using DAL.Models;
    using AbstractEntity;
    using Models;

    public class UpdateNotSyncedDocumentPushActionStrategy : IPushActionStrategy
	{
		#region Private members

		private readonly IPathHelper pathHelper;
		private readonly IFileInfoHelper fileInfoHelper;

		private SyncItem documentSyncItem;

		#endregion

#region Constructors

		public UpdateNotSyncedDocumentPushActionStrategy(IPathHelper pathHelper,
			IFileInfoHelper fileInfoHelper)
		{
			this.pathHelper = pathHelper;
			this.fileInfoHelper = fileInfoHelper;
		}

		#endregion

		#region Public methods

		public UpdateNotSyncedDocumentPushActionStrategy Initialize(SyncItem documentSyncItem)
		{
			this.documentSyncItem = documentSyncItem;

			return this;
		}

		#endregion

		#region Implementation of IPushActionStrategy

		public PushActionResult Execute(CancellationToken token = default(CancellationToken))
		{
			var documentLocalFullPath = pathHelper.GetFileSystemFullPath(documentSyncItem.RelativePath);
			documentSyncItem.LastModifiedDateUtc = fileInfoHelper.GetLastWriteTimeUtc(documentLocalFullPath);

			return new PushActionResult(false, true);
		}

		#endregion
	}
}
