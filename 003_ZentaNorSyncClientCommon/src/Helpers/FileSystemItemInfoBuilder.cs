/*
 * Converts one Win32 find-data record into a FileSystemItemInfo. It reads the directory flag from
 * the record's attributes and turns the creation, last-write and last-access FILETIMEs into UTC
 * DateTimes.
 */
namespace ZentaNor.SyncClient.Common.Helpers
{
    using ZentaNor.SyncClient.Common.Infrastructure.Models;
    using System;
    using System.IO;
    using System.Runtime.InteropServices.ComTypes;
    using static ZentaNor.SyncClient.Common.Infrastructure.NativeMethods;

    public static class FileSystemItemInfoBuilder
    {
        public static FileSystemItemInfo GetFileSystemItemInfo(string parentFolderFullPath, WIN32_FIND_DATA itemInformation)
        {
            var isDirectory = (itemInformation.dwFileAttributes & FileAttributes.Directory) == FileAttributes.Directory;
            return new FileSystemItemInfo(itemInformation.cFileName, parentFolderFullPath, isDirectory, ToDateTimeUtc(itemInformation.ftCreationTime), ToDateTimeUtc(itemInformation.ftLastWriteTime), ToDateTimeUtc(itemInformation.ftLastAccessTime));
        }

        private static DateTime ToDateTimeUtc(FILETIME fileTime)
        {
            // FILETIME splits a 64-bit tick count into two 32-bit halves. The low half is cast to
            // uint so that a low half with its top bit set is not sign-extended over the high
            // half.
            return DateTime.FromFileTimeUtc((((long)fileTime.dwHighDateTime) << 32) | ((uint)fileTime.dwLowDateTime));
        }
    }
}
