/*
 * Wraps a temp file so it can be handed to the document uploader. The constructor reads the
 * original file path as the source id, the temp copy's size as the length, and its UTC last-write
 * ticks as the content id. Later writes to the temp file do not change these values. Each stream
 * request opens the temp copy read-only.
 */
using System.IO;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.TempFile;

namespace ZentaNor.SyncClient.Common.DocumentUploader
{
	/// <summary>
	/// Prepares local file for DocumentUploader
	/// </summary>
	public class DocumentUploaderFileContentProvider : IDocumentUploaderContentProvider
	{
		private readonly ITempFile tempFile;

		public DocumentUploaderFileContentProvider(ITempFile tempFile, IFileInfoHelper fileInfoHelper)
		{
			this.tempFile = tempFile;
			SourceId = tempFile.OriginalFilePath;
			Length = fileInfoHelper.GetFileSize(tempFile.FullPath);
			// The content id is the tick count as a decimal string, so any rewrite that moves the
			// UTC last-write time gives a new id.
			ContentId = fileInfoHelper.GetLastWriteTimeTicksUtc(tempFile.FullPath).ToString();
		}

		public string SourceId { get; }

		public string ContentId { get; }

		public long Length { get; }

		public Stream GetContentStream()
		{
			return tempFile.Open(FileAccess.Read);
		}
	}
}
