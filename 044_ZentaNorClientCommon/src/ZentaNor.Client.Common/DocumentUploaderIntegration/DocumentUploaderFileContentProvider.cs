/*
 * Exposes a local file as upload content. The file's size and last write time are read once in the
 * constructor, and a fresh read stream is opened on each request.
 */
using System.IO;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using ZentaNor.Rest.Infrastructure.netfx.System;

namespace ZentaNor.Client.Common.DocumentUploaderIntegration
{
    /// <summary>
    /// File adapter for <see cref="IDocumentUploaderContentProvider" />.
    /// </summary>
    public class DocumentUploaderFileContentProvider : IDocumentUploaderContentProvider
    {
        #region Fields

        private readonly string filePath;

        #endregion

        #region Constructors and Destructors

        public DocumentUploaderFileContentProvider(string filePath, string sourceId, IFileInfoHelper fileInfoHelper)
        {
            // All three arguments are checked up front, so an empty path or source id fails here
            // rather than during the upload.
            Guard.NotNullOrEmpty(() => filePath, filePath);
            Guard.NotNullOrEmpty(() => sourceId, sourceId);
            Guard.NotNull(() => fileInfoHelper, fileInfoHelper);

            this.filePath = filePath;
            SourceId = sourceId;
            Length = fileInfoHelper.GetFileSize(filePath);
            // ContentId is the UTC last-write tick count as text, so it identifies the file state
            // at construction. Neither it nor Length is refreshed if the file changes later.
            ContentId = fileInfoHelper.GetLastWriteTimeTicksUtc(filePath).ToString();
        }

        #endregion

        #region Public Properties

        public string SourceId { get; }

        public string ContentId { get; }

        public long Length { get; }

        #endregion

        #region Public Methods and Operators

        public Stream GetContentStream()
        {
            // Each call opens a new read-only stream, and the caller must dispose it.
            return File.OpenRead(filePath);
        }

        #endregion
    }
}
