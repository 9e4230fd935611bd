/*
 * Walks folder trees through native FindFirstFile/FindNextFile on "\\?\"-prefixed paths so that
 * long paths work, and supplies length limits and name truncation for files, shortcuts and
 * directories. Enumeration is lazy and recursive. Each folder's direct entries are yielded first,
 * and then its subfolders are walked in the order they were found.
 */
namespace ZentaNor.SyncClient.Common.Helpers
{
    using ZentaNor.SyncClient.Common.Infrastructure;
    using ZentaNor.SyncClient.Common.Infrastructure.Models;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using static ZentaNor.SyncClient.Common.Infrastructure.NativeMethods;

    public static class LongPathHelper
    {
        private const string LongPathPrefix = @"\\?\";
        private const string CurrentDirectoryAlias = ".";
        private const string ParentDirectoryAlias = "..";

        public static IEnumerable<FileSystemItemInfo> EnumerateFileSystemEntries(string folderPath)
        {
            // Only the search pattern gets the prefix. Yielded items and recursive calls use the
            // plain folderPath, and each recursive call adds the prefix again.
            var searchPattern = Path.Combine(ExtendWithLongPathPrefix(folderPath), "*");
            var foundHandle = NativeMethods.FindFirstFile(searchPattern, out var foundData);

            if (!CheckIfHandleValid(foundHandle))
            {
                // Because this method is an iterator, the exception surfaces on the first
                // MoveNext, not when the method is called.
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            var subFolders = new List<string>();

            try
            {
                do
                {
                    // The "." and ".." entries are skipped so the walk never revisits the current
                    // folder or its parent.
                    if (!CheckIfDirectoryAlias(foundData))
                    {
                        var fileSystemItem = Path.Combine(folderPath, foundData.cFileName);

                        if ((foundData.dwFileAttributes & FileAttributes.Directory) == FileAttributes.Directory)
                        {
                            subFolders.Add(fileSystemItem);
                        }

                        yield return FileSystemItemInfoBuilder.GetFileSystemItemInfo(folderPath, foundData);
                    }
                }
                while (NativeMethods.FindNextFile(foundHandle, out foundData));
            }
            finally
            {
                // Also runs when the caller stops enumerating early, because disposing the
                // iterator executes the finally block.
                NativeMethods.FindClose(foundHandle);
            }

            // Recursion starts only after this folder's handle is closed, so at most one find
            // handle is open at any time.
            foreach (var item in subFolders.SelectMany(EnumerateFileSystemEntries))
            {
                yield return item;
            }
        }

        public static int GetPathMaxLength(bool isItemFile, bool? isShortcut = null)
        {
            if (isItemFile)
            {
                // A null isShortcut is treated as not a shortcut.
                return isShortcut.HasValue && isShortcut.Value ? ConstantValues.ShortcutMaxLength : ConstantValues.MaxPathLength;
            }

            return ConstantValues.DirectoryMaxLength;
        }

        public static int GetPathMaxLengthWithLongPath(bool isItemFile)
        {
            return isItemFile ? ConstantValues.FileMaxLengthWithLongPath : ConstantValues.DirectoryMaxLength;
        }

        public static string GetValidItemName(string itemName, bool isItemFile)
        {
            var maxNameLength = isItemFile ? 200 : 100;
            // File names are cut to 200 characters and folder names to 100, so a 250-character
            // file name keeps its first 200 characters.
            return maxNameLength < itemName.Length ? itemName.Substring(0, maxNameLength) : itemName;
        }

        private static string ExtendWithLongPathPrefix(string path)
        {
            return !path.StartsWith(LongPathPrefix) ? LongPathPrefix + path : path;
        }

        private static bool CheckIfHandleValid(IntPtr handle)
        {
            // Both zero and -1 (INVALID_HANDLE_VALUE) mean the search failed.
            return handle != IntPtr.Zero && handle != new IntPtr(-1);
        }

        private static bool CheckIfDirectoryAlias(WIN32_FIND_DATA foundData)
        {
            return foundData.cFileName == CurrentDirectoryAlias || foundData.cFileName == ParentDirectoryAlias;
        }
    }
}
