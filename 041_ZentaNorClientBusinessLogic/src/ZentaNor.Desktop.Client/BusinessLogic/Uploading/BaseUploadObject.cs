/*
 * Holds one queued upload: the owning user, the local file path, the backup flag, an optional
 * client context and a per-item cancellation source. It also carries flags that the upload
 * pipeline reads and sets.
 */
using ZentaNor.Client.Common.Contracts.Infrastructure;
using System.Threading;

namespace ZentaNor.Client.BusinessLogic.Uploading
{
	public abstract class BaseUploadObject
	{
		public abstract string CabinetId { get; }

		public BaseUploadObject(string userId, string localPath, bool doBackup, ClientContext context = null)
		{
			UserId = userId;
			FullFileName = localPath;
			DoBackup = doBackup;
			ClientContext = context;
			// Each item gets its own source, so one file's upload can be cancelled without
			// affecting others.
			UploadCancellation = new CancellationTokenSource();
		}

		public string UserId { get; set; }

		public string FullFileName { get; set; }

		public bool DoBackup { get; set; }

		public ClientContext ClientContext { get; set; }

		public long? WriteTimeTicks { get; set; }

		public bool WasUploadOmitted { get; set; }

		public bool TryToWaitForFileUnlockingOnUpload { get; set; }

		/// <summary>
		/// Cancelled by UploadManager.CancelDocumentUploading, and checked by the consumer before
		/// uploading.
		/// </summary>
		public CancellationTokenSource UploadCancellation { get; }
	}
}
