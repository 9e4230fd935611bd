/*
 * Wraps one temporary file whose path comes from Path.GetTempFileName only when FullPath is first
 * read. The file can be filled by copying another file and opened as a stream in read, write or
 * read-write mode. It is deleted by Dispose, or by the finalizer if Dispose is never called. A
 * failed delete is traced and not thrown.
 */
using System;
using System.IO;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Infrastructure.Tracing;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.TempFile
{
    public class TempFile : ITempFile
    {
        /// <summary>
        /// Count handed to ExceptionHelper.RetryIfFileLocked for the copy in InitializeWithContent.
        /// </summary>
        private const int FileCopyRetryCount = 3;

        private readonly IFileSystemOperationHelper fileSystemOperationHelper;

        /// <summary>
        /// Path.GetTempFileName creates an empty file on disk when first evaluated, so no file
        /// exists until FullPath is read.
        /// </summary>
        private readonly Lazy<string> tempFileFullPath;

        private string contentFileFullPath;

        public TempFile(IFileSystemOperationHelper fileSystemOperationHelper)
        {
            this.fileSystemOperationHelper = fileSystemOperationHelper;
            tempFileFullPath = new Lazy<string>(Path.GetTempFileName);
        }

        /// <summary>
        /// Runs only when Dispose was skipped. DeleteFile catches every exception, which matters
        /// because an exception escaping a finalizer ends the process.
        /// </summary>
        ~TempFile()
        {
            DeleteFile();
        }

        public string OriginalFilePath => contentFileFullPath;

        public string FullPath => tempFileFullPath.Value;

        public Stream Open(FileAccess fileAccess)
        {
            switch (fileAccess)
            {
                case FileAccess.Read:
                    return File.OpenRead(FullPath);
                case FileAccess.Write:
                    return File.OpenWrite(FullPath);
                case FileAccess.ReadWrite:
                    // ReadWrite opens the existing file exclusively with FileShare.None.
                    // File.OpenWrite above opens or creates the file and does not truncate what is
                    // already there.
                    return new FileStream(FullPath, FileMode.Open, fileAccess, FileShare.None);
                default:
                    throw new ArgumentOutOfRangeException(nameof(fileAccess), fileAccess, null);
            }
        }

        public TempFile InitializeWithContent(string contentFileFullPath)
        {
            this.contentFileFullPath = contentFileFullPath;

            ExceptionHelper.RetryIfFileLocked(() =>
            {
                // Overwrite must be true because reading FullPath has already created the empty
                // temp file at that path.
                fileSystemOperationHelper.CopyFile(contentFileFullPath, FullPath, true);
            }, FileCopyRetryCount);

            return this;
        }

        public void Dispose()
        {
            DeleteFile();
            // The file is already handled, so the finalizer is suppressed and will not try to
            // delete it a second time.
            GC.SuppressFinalize(this);
        }

        private void DeleteFile()
        {
            try
            {
                // If FullPath was never read, no temp file was created; checking first avoids
                // creating one just to delete it.
                if (tempFileFullPath.IsValueCreated)
                {
                    fileSystemOperationHelper.DeleteFile(FullPath);
                }
            }
            catch(Exception ex)
            {
                TracingHelper.WriteIfEnabled($"Failed to delete temporary file: {FullPath}{Environment.NewLine}{ex}");
            }
        }
    }
}
