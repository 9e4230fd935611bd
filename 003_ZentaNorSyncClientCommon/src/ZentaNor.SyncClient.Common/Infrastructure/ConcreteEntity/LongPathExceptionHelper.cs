/*
 * Decides whether a file-system exception was caused by an over-long path, and raises a
 * PathTooLongException with a fixed message. Long-path support is read once at construction, and
 * it decides whether a DirectoryNotFoundException can count.
 */
using System;
using System.IO;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class LongPathExceptionHelper : ILongPathExceptionHelper
    {
        private readonly bool areLongPathsSupported;

        public LongPathExceptionHelper(IEnvironmentHelper environmentHelper)
        {
            areLongPathsSupported = environmentHelper.CheckIfLongPathsAreSupported();
        }

        /// <summary>
        /// A PathTooLongException always counts, and when long paths are supported nothing else
        /// does. Otherwise only a DirectoryNotFoundException counts, and only when the path is at
        /// least the limit LongPathHelper gives for a file or a directory, as chosen by isItemFile.
        /// </summary>
        public bool CheckIfLongPathException(Exception exception, string itemFullPath, bool isItemFile = false)
        {
            if (exception is PathTooLongException)
            {
                return true;
            }

            if (areLongPathsSupported)
            {
                return false;
            }

            if (!(exception is DirectoryNotFoundException))
            {
                return false;
            }

            return itemFullPath.Length >= LongPathHelper.GetPathMaxLength(isItemFile);
        }

        public void ThrowPathTooLongException(Exception innerException = null)
        {
            const string pathTooLongExceptionMessage =
                "The specified path, file name, or both are too long. " +
                "The fully qualified file name must be less than 260 characters, and the directory name must be less than 248 characters.";

            // Always throws; the inner exception is attached only when one is given.
            if (innerException == null)
            {
                throw new PathTooLongException(pathTooLongExceptionMessage);
            }

            throw new PathTooLongException(pathTooLongExceptionMessage, innerException);
        }
    }
}
