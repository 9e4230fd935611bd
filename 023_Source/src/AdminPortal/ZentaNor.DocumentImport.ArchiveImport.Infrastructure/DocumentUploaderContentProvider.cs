/*
 * Adapts a stored file-system entry into content the document uploader can read. The source id,
 * content id and length are fixed from the entry when the object is built. The bytes themselves
 * are read only when the content stream is requested, through the wrapped file-system operations.
 */
using ZentaNor.DocumentImport.DAL.Models;
using ZentaNor.DocumentImport.Interfaces;
using ZentaNor.DocumentUploader.Contracts.Interfaces;
using System.IO;

namespace ZentaNor.DocumentImport.Infrastructure
{
    internal class DocumentUploaderContentProvider : IDocumentUploaderContentProvider
    {
        private readonly FileSystemEntryEntity fileSystemEntry;
        private readonly IFileSystemOperationWrapper fileSystemOperationWrapper;

        public DocumentUploaderContentProvider(
            FileSystemEntryEntity fileSystemEntry,
            IFileSystemOperationWrapper fileSystemOperationWrapper)
        {
            this.fileSystemEntry = fileSystemEntry;
            this.fileSystemOperationWrapper = fileSystemOperationWrapper;

            SourceId = fileSystemEntry.Id.ToString();
            // The hash algorithm text is joined directly to the hash, with no separator. Two
            // entries with the same algorithm and hash therefore get the same ContentId.
            ContentId = fileSystemEntry.FileProperties.ContentHashAlgorithm + fileSystemEntry.FileProperties.ContentHash;
            Length = fileSystemEntry.Size;
        }

        public string SourceId { get; }

        public string ContentId { get; }

        public long Length { get; }

        public Stream GetContentStream()
        {
            // Each call opens a new read stream on the entry's path. This class keeps no reference
            // to it, so disposing it is left to the caller.
            return this.fileSystemOperationWrapper.OpenRead(this.fileSystemEntry.Path);
        }
    }
}
