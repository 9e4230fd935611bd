/*
 * Path and name utilities for the sync client. They join relative item paths onto the root folder
 * supplied by the location provider, convert between Windows short (8.3) and long names through
 * native calls, and measure or truncate names against limits from LongPathHelper. Whether long
 * paths are supported is read once at construction; when it is, CheckIfItemPathIsTooLong and
 * DoesChangedFolderFitInFileSystemPathLengthLimits accept every path. Many methods compute by
 * Substring and assume their inputs line up, for example that a child path starts with the folder
 * path. Input that is too short throws ArgumentOutOfRangeException.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;
    using AbstractEntity;
    using System.ComponentModel;
    using System.Linq;
    using System.IO;
    using DAL;
    using DAL.DbSetExtensions;
    using DAL.Models;
    using Helpers;

    public class PathHelper : IPathHelper
    {
        /// <summary>
        /// Matches a name, without its extension, that consists of non-whitespace characters, a
        /// tilde and then digits, for example "PROGRA~1".
        /// </summary>
        private static readonly Regex shortPathNameRegex = new Regex(@"^[\S]+~[\d]+$", RegexOptions.Compiled);
        private readonly IPathNormalizer pathNormalizer;
        private readonly INdSyncRootFolderLocationProvider ndSyncRootFolderLocationProvider;
        /// <summary>
        /// This is captured once in the constructor, so a change to system support while running is
        /// not seen.
        /// </summary>
        private readonly bool areLongPathsSupported;

        public PathHelper(
            IPathNormalizer pathNormalizer,
            INdSyncRootFolderLocationProvider ndSyncRootFolderLocationProvider,
            IEnvironmentHelper environmentHelper)
        {
            this.pathNormalizer = pathNormalizer;
            this.ndSyncRootFolderLocationProvider = ndSyncRootFolderLocationProvider;
            this.areLongPathsSupported = environmentHelper.CheckIfLongPathsAreSupported();
        }

        /// <summary>
        /// Gets the ND Sync root folder path.
        /// </summary>
        public string NdSyncRootFolderPath => this.ndSyncRootFolderLocationProvider.NdSyncRootFolderPath;
        /// <summary>
        /// Unlike the support flag, both properties are read from the provider on every access.
        /// </summary>
        public string RootFolderName => this.ndSyncRootFolderLocationProvider.RootFolderName;

        /// <inheritdoc/>
        public string GetFileSystemName(string itemNdName, string folderFullLocalPath)
        {
            // The name is normalized in the context of its full target folder path, and only the
            // final segment is returned.
            var fileSystemPath = Path.Combine(folderFullLocalPath, itemNdName);
            var normalizedFileSystemPath = this.pathNormalizer.NormalizeFileSystemPath(fileSystemPath);
            return Path.GetFileName(normalizedFileSystemPath);
        }

        /// <inheritdoc/>
        public string GetFileSystemFullPath(string parentContainerPath, string itemName)
        {
            // Path.Combine discards earlier parts when a later part is rooted, so an absolute
            // parentContainerPath replaces the root folder.
            return Path.Combine(this.NdSyncRootFolderPath, parentContainerPath, itemName);
        }

        /// <inheritdoc/>
        public string CombinePathAndName(string itemFullPath, string itemName)
        {
            return Path.Combine(itemFullPath, itemName);
        }

        /// <inheritdoc/>
        public string GetFileSystemFullPath(string itemLocalRelativePath)
        {
            return Path.Combine(this.NdSyncRootFolderPath, itemLocalRelativePath);
        }

        /// <inheritdoc/>
        public bool? IsPathToFile(string path)
        {
            // Tri-state result: true for an existing file, false for an existing directory, and
            // null when neither exists.
            if (this.FileExists(path))
            {
                return true;
            }

            if (this.DirectoryExists(path))
            {
                return false;
            }

            return null;
        }

        /// <inheritdoc/>
        public bool CheckIfShortFileSystemPath(string fileSystemPath)
        {
            // Only the platform directory separator splits the path, so '/' separators are not
            // treated as boundaries.
            var fileSystemPathParts = fileSystemPath.Split(Path.DirectorySeparatorChar);

            return fileSystemPathParts.Any(this.CheckIfShortPathName);
        }

        /// <inheritdoc/>
        public bool CheckIfShortPathName(string fileSystemItemName)
        {
            // Only names of 8 or 12 characters can match: a bare short name, or a short name with
            // a dot and a 3-character extension. "DOCUME~1.TXT" (12) strips to "DOCUME~1" and
            // matches, while "ABCDEFGH" (8) has no tilde and does not.
            switch (fileSystemItemName.Length)
            {
                case 8:
                case 12:
                    var fileSystemItemNameWithoutExtension = Path.GetFileNameWithoutExtension(fileSystemItemName);
                    return shortPathNameRegex.IsMatch(fileSystemItemNameWithoutExtension);
                default:
                    return false;
            }
        }

        /// <inheritdoc/>
        public string GetFileSystemLongPath(string fileSystemShortPath)
        {
            int result;
            // The buffer starts at twice the short path's length. When the buffer is too small,
            // GetLongPathNameW returns the required size, and the loop retries with that size. For
            // example, a 40-character buffer and a long path needing 55 returns 55, and the next
            // pass with 55 succeeds. A return of 0 means failure.
            var stringPathLength = fileSystemShortPath.Length * 2;
            StringBuilder stringBuffer;

            do
            {
                result = stringPathLength;
                stringBuffer = new StringBuilder(result);
                stringPathLength = (int)NativeMethods.GetLongPathNameW(fileSystemShortPath, stringBuffer, (uint)stringBuffer.Capacity);

                if (stringPathLength == 0)
                {
                    throw new Win32Exception("GetLongPathNameW function failed");
                }

            } while (stringPathLength > result);

            return stringBuffer.ToString();
        }

        /// <inheritdoc/>
        public string GetFileSystemShortPath(string fileSystemLongPath)
        {
            int result;
            var stringPathLength = fileSystemLongPath.Length; // The Short Path name is probably shorter than the Long Path name
            StringBuilder stringBuffer;

            do
            {
                result = stringPathLength;
                stringBuffer = new StringBuilder(result);
                // This uses the same grow-and-retry pattern as GetFileSystemLongPath, with the
                // initial guess explained by the comment above.
                stringPathLength = (int)NativeMethods.GetShortPathNameW(fileSystemLongPath, stringBuffer, (uint)stringBuffer.Capacity);
                if (stringPathLength == 0)
                {
                    throw new Win32Exception("GetShortPathNameW function failed");
                }

            } while (stringPathLength > result);

            return stringBuffer.ToString();
        }

        /// <inheritdoc/>
        public string GetItemShortPathName(string itemFullPath)
        {
            return Path.GetFileName(this.GetFileSystemShortPath(itemFullPath));
        }

        /// <inheritdoc/>
        public string GetRootDocPath(string fullDocPath)
        {
            // The +1 skips the separator after the root. With root "C:\Root" (7 characters),
            // "C:\Root\a\b.txt" gives "a\b.txt". A path not starting with the root is cut at the
            // same offset regardless.
            var rootFolderPathLength = this.NdSyncRootFolderPath.Length + 1;
            var rootDocPath = fullDocPath.Substring(rootFolderPathLength);

            return rootDocPath;
        }

        /// <inheritdoc/>
        public string GetRenamedItemPreviousPath(string renamedItemRelativePath, string itemPreviousName)
        {
            // For a bare name with no directory, GetDirectoryName returns an empty string, so the
            // result is just the previous name.
            return Path.Combine(Path.GetDirectoryName(renamedItemRelativePath), itemPreviousName);
        }

        /// <inheritdoc/>
        public string UpdateChildPathAfterFolderRenaming(string childItemPath, string folderOldPath, string folderNewPath)
        {
            // Swaps the prefix by length only, without checking that it matches. Child "A\B\c.txt"
            // with old "A\B" and new "A\X" gives suffix "\c.txt", so the result is "A\X\c.txt".
            var relativePathChangeableSuffix = childItemPath.Substring(folderOldPath.Length);
            var childItemNewPath = folderNewPath + relativePathChangeableSuffix;
            return childItemNewPath;
        }

        /// <inheritdoc/>
        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <inheritdoc/>
        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        /// <inheritdoc/>
        public string GetFileOrShortcutName(string fileName, bool isShortcut)
        {
            if (!isShortcut)
                return fileName;

            return fileName + ".lnk";
        }

        /// <inheritdoc/>
        public bool CheckIfItemPathIsTooLong(string itemFullPath, bool isItemFile)
        {
            // A path is too long when its length is at or above the limit. With long-path support,
            // nothing is ever too long.
            if (this.areLongPathsSupported)
                return false;

            var pathMaxLength = LongPathHelper.GetPathMaxLength(isItemFile);
            return itemFullPath.Length >= pathMaxLength;
        }

        /// <inheritdoc/>
        public bool DoesChangedFolderFitInFileSystemPathLengthLimits(string folderNewFullPath, string folderOldLocalRelativePath, string folderNewLocalRelativePath, string userId, INdSyncStorage ndSyncStorage)
        {
            // The folder's own new path is checked first, then every synchronized tracked child
            // with its path rebuilt under the new name. ToList runs the query before the per-child
            // checks happen in memory, and a folder with no children passes.
            if (this.areLongPathsSupported)
                return true;

            if (folderNewFullPath.Length >= LongPathHelper.GetPathMaxLength(false))
                return false;

            return ndSyncStorage.SyncItems
                .GetTrackedChildItemsByPath(folderOldLocalRelativePath, userId)
                .Where(i => i.IsSynchronized)
                .ToList()
                .All(containerChildSyncItem => this.DoesChangedFolderChildFitInFileSystemPathLengthLimits(
                    containerChildSyncItem,
                    folderOldLocalRelativePath,
                    folderNewLocalRelativePath));
        }

        /// <inheritdoc/>
        public bool CheckIfItemPathIsTooLongWithSupportedLongPaths(string itemFullPath, bool isItemFile)
        {
            var pathMaxLength = LongPathHelper.GetPathMaxLengthWithLongPath(isItemFile);

            return itemFullPath.Length >= pathMaxLength && this.areLongPathsSupported && false;
        }

        /// <inheritdoc/>
        public string GetTruncatedName(string itemName, string id, bool isItemFile)
        {
            string truncatedName;

            if (isItemFile)
            {
                // Keeps the first (limit minus extension length) characters, then appends "-" with
                // the id and the extension. With extension ".docx" (5), the leading limit-5
                // characters are kept before "-id.docx". A name shorter than that count throws.
                truncatedName = $"{itemName.Substring(0, ConstantValues.FileTruncatedMaxLength - Path.GetExtension(itemName).Length)}-{id}{Path.GetExtension(itemName)}";
            }
            else
            {
                truncatedName = $"{itemName.Substring(0, ConstantValues.DirectoryTruncatedMaxLength)}-{id}";
            }

            return truncatedName;
        }

        /// <inheritdoc/>
        public string GetTruncatedNameForUnofficialVersion(string itemName)
        {
            // Same cut as the file branch above, but no id is inserted.
            return $"{itemName.Substring(0, ConstantValues.FileTruncatedMaxLength - Path.GetExtension(itemName).Length)}{Path.GetExtension(itemName)}";
        }

        /// <inheritdoc/>
        public string GetTruncatedNameForDocumentCopy(string itemName)
        {
            // Same pattern, using the document-copy limit.
            return $"{itemName.Substring(0, ConstantValues.FileDocumentCopyTruncatedMaxLength - Path.GetExtension(itemName).Length)}{Path.GetExtension(itemName)}";
        }

        public string GetTruncatedNameForUnsavedDocument(string itemName)
        {
            // Same pattern, using the unsaved-copy limit.
            return $"{itemName.Substring(0, ConstantValues.FileUnsavedCopyTruncatedMaxLength - Path.GetExtension(itemName).Length)}{Path.GetExtension(itemName)}";
        }

        /// <inheritdoc/>
        public string GetFullPathWithIterator(string itemPath, SyncItem syncItem)
        {
            // With length L and extension length e, the directory part keeps characters before
            // L-24-e, and the 16 characters from L-19-e are appended. The 5 characters between
            // them and the last 3 before the extension are dropped.
            var itemDirectory = itemPath.Substring(0, itemPath.Length - 24 - Path.GetExtension(itemPath).Length);
            var filename = itemPath.Substring(itemPath.Length - 19 - Path.GetExtension(itemPath).Length, 16) /*Filename length is adjusting to the (#iterator) maximum length*/;
            // The iterator starts at 1 when null and is written back onto syncItem, so successive
            // calls yield (#1), (#2) and so on, as long as the caller keeps the entity.
            var tooLongNameIterator = syncItem.ItemsTooLongNameIterator = (syncItem.ItemsTooLongNameIterator ?? 0) + 1;

            return $"{itemDirectory}{filename}(#{tooLongNameIterator}){Path.GetExtension(itemPath)}";
        }

        /// <inheritdoc/>
        public string GetFullPathWithIterator(string itemPath, NdContainer ndContainerInfo)
        {
            // Drops the last 19 characters, then appends "-", the container identifier, the
            // incremented iterator and itemPath's extension. The iterator is stored back on
            // ndContainerInfo.
            var containerDirectory = itemPath.Substring(0, itemPath.Length - 19);
            var tooLongNameIterator = ndContainerInfo.ItemsTooLongNameIterator = (ndContainerInfo.ItemsTooLongNameIterator ?? 0) + 1;

            return $"{containerDirectory}-{ndContainerInfo.Identifier}(#{tooLongNameIterator}){Path.GetExtension(itemPath)}";
        }

        /// <inheritdoc/>
        public int GetLengthOfCharactersAllowedForFileName(string itemFullPath, bool isItemFile, bool? isShortcut = null)
        {
            // A path with no directory part, such as a root, yields 0. When the path is too long
            // to parse, it is first cut to the limit.
            var directoryName = string.Empty;
            try
            {
                directoryName = Path.GetDirectoryName(itemFullPath);

                if (directoryName == null)
                    return 0;
            }
            catch (PathTooLongException)
            {
                directoryName = Path.GetDirectoryName(itemFullPath.Substring(0, LongPathHelper.GetPathMaxLength(isItemFile)));
            }

            var pathMaxLength = LongPathHelper.GetPathMaxLength(isItemFile, isShortcut);
            // With a limit of 100 and "C:\Root\file.txt", this gives 100 - 7 ("C:\Root") - 4
            // (".txt") - 2 = 87.
            var lengthOfCharactersAllowedForFileName = pathMaxLength
                - directoryName.Length
                - Path.GetExtension(itemFullPath).Length
                - 2 /* for folder='\\'; for file/shortcut='.'*/;

            return lengthOfCharactersAllowedForFileName;
        }

        /// <inheritdoc/>
        public bool AreLongPathsSupported()
        {
            return this.areLongPathsSupported;
        }

        /// <summary>
        /// Rebuilds a child's relative path under the renamed folder with the same prefix swap as
        /// UpdateChildPathAfterFolderRenaming, then makes it absolute against the root.
        /// </summary>
        private bool DoesChangedFolderChildFitInFileSystemPathLengthLimits(
            SyncItem changedFolderChildSyncItem,
            string renamedFolderOldLocalRelativePath,
            string renamedFolderNewLocalRelativePath)
        {
            var relativePathChangeableSuffix = changedFolderChildSyncItem.RelativePath.Substring(renamedFolderOldLocalRelativePath.Length);
            var childLocalRelativePath = renamedFolderNewLocalRelativePath + relativePathChangeableSuffix;
            var childFileSystemFullPath = this.GetFileSystemFullPath(childLocalRelativePath);

            // Files and containers are measured against different limits, and the strict < mirrors
            // the >= used by the too-long checks.
            var pathLengthLimit = LongPathHelper.GetPathMaxLength(!changedFolderChildSyncItem.IsContainer);
            return childFileSystemFullPath.Length < pathLengthLimit;
        }
    }
}
