/*
 * Hands out TempFile instances that share the injected file system helper, either empty or
 * prefilled with a copy of a given file. Each caller owns the returned file and disposes it to
 * delete it.
 */
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.TempFile
{
    public class TempFileProvider : ITempFileProvider
    {
        private readonly IFileSystemOperationHelper fileSystemOperationHelper;

        public TempFileProvider(IFileSystemOperationHelper fileSystemOperationHelper)
        {
            this.fileSystemOperationHelper = fileSystemOperationHelper;
        }

        public ITempFile GetTempFile() => new TempFile(fileSystemOperationHelper);

        /// <summary>
        /// The copy runs here, so the temp file already exists and holds the content before the
        /// caller receives it.
        /// </summary>
        public ITempFile GetTempFileWithContent(string contentFileFullPath) =>
            new TempFile(fileSystemOperationHelper).InitializeWithContent(contentFileFullPath);
    }
}
