/*
 * Thin wrappers over System.IO file and folder operations that turn long-path failures into the
 * helper's path-too-long exception. Each catch uses an exception filter, which runs before the
 * stack unwinds; when the helper reports that the failure is not a long-path one, the original
 * exception passes through untouched. File operations pass true as a third argument to the check,
 * while folder operations leave it out. Copy and move check only the destination path, so a long
 * source path is not considered.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    using System;
    using System.IO;
    using System.Text;

    using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

    public class FileSystemOperationHelper : IFileSystemOperationHelper
    {
        private readonly ILongPathExceptionHelper longPathExceptionHelper;

        public FileSystemOperationHelper(ILongPathExceptionHelper longPathExceptionHelper)
        {
            this.longPathExceptionHelper = longPathExceptionHelper;
        }

        public void CreateFolder(string folderFullPath)
        {
            try
            {
                // Creates any missing parent folders and does nothing when the folder already
                // exists.
                Directory.CreateDirectory(folderFullPath);
            }
            catch (Exception exception) when (this.longPathExceptionHelper.CheckIfLongPathException(
                                                  exception,
                                                  folderFullPath))
            {
                this.longPathExceptionHelper.ThrowPathTooLongException(exception);
            }
        }

        public void CreateFile(string fileFullPath)
        {
            try
            {
                // File.Create returns an open FileStream, which is disposed at once so the handle
                // is released; an existing file is truncated to zero length.
                File.Create(fileFullPath).Dispose();
            }
            catch (Exception exception) when (this.longPathExceptionHelper.CheckIfLongPathException(
                                                  exception,
                                                  fileFullPath,
                                                  true))
            {
                this.longPathExceptionHelper.ThrowPathTooLongException(exception);
            }
        }

        public void CopyFile(string sourceFileFullPath, string targetFileFullPath, bool overwrite)
        {
            try
            {
                // With overwrite false, an existing target makes File.Copy throw an IOException,
                // which reaches the filter like any other failure.
                File.Copy(sourceFileFullPath, targetFileFullPath, overwrite);
            }
            catch (Exception exception) when (this.longPathExceptionHelper.CheckIfLongPathException(
                                                  exception,
                                                  targetFileFullPath,
                                                  true))
            {
                this.longPathExceptionHelper.ThrowPathTooLongException(exception);
            }
        }

        public void MoveFile(string sourceFileFullPath, string fileDestinationFullPath)
        {
            try
            {
                // Throws if the destination file already exists.
                File.Move(sourceFileFullPath, fileDestinationFullPath);
            }
            catch (Exception exception) when (this.longPathExceptionHelper.CheckIfLongPathException(
                                                  exception,
                                                  fileDestinationFullPath,
                                                  true))
            {
                this.longPathExceptionHelper.ThrowPathTooLongException(exception);
            }
        }

        public void MoveFolder(string folderSourceFullPath, string folderDestinationFullPath)
        {
            try
            {
                // The DirectoryInfo wraps the source folder; MoveTo relocates it to the
                // destination path, which must not exist yet.
                var targetDirectory = new DirectoryInfo(folderSourceFullPath);
                targetDirectory.MoveTo(folderDestinationFullPath);
            }
            catch (Exception exception) when (this.longPathExceptionHelper.CheckIfLongPathException(
                                                  exception,
                                                  folderDestinationFullPath))
            {
                this.longPathExceptionHelper.ThrowPathTooLongException(exception);
            }
        }

        public void DeleteFile(string fileFullPath)
        {
            try
            {
                // No exception is thrown when the file itself is missing, so deleting twice is
                // harmless.
                File.Delete(fileFullPath);
            }
            catch (Exception exception) when (this.longPathExceptionHelper.CheckIfLongPathException(
                                                  exception,
                                                  fileFullPath,
                                                  true))
            {
                this.longPathExceptionHelper.ThrowPathTooLongException(exception);
            }
        }

        public void DeleteFolder(string folderFullPath, bool recursive)
        {
            try
            {
                // With recursive false, a folder that still has contents makes Directory.Delete
                // throw an IOException.
                Directory.Delete(folderFullPath, recursive);
            }
            catch (Exception exception) when (this.longPathExceptionHelper.CheckIfLongPathException(
                                                  exception,
                                                  folderFullPath))
            {
                this.longPathExceptionHelper.ThrowPathTooLongException(exception);
            }
        }

        public void CreateFile(string fileFullPath, string data, Encoding encoding = null)
        {
            try
            {
                // A null encoding falls back to UTF-8; Encoding.UTF8 has a byte-order mark, which
                // WriteAllText writes at the start of the file.
                encoding = encoding ?? Encoding.UTF8;
                // Creates the file or replaces any existing content.
                File.WriteAllText(fileFullPath, data, encoding);
            }
            catch (Exception exception) when (this.longPathExceptionHelper.CheckIfLongPathException(
                                                  exception,
                                                  fileFullPath,
                                                  true))
            {
                this.longPathExceptionHelper.ThrowPathTooLongException(exception);
            }
        }
    }
}
