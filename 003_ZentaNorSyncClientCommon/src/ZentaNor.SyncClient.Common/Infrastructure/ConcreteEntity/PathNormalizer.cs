/*
 * Normalizes two kinds of paths. NormalizeNdPath turns forward slashes into the platform separator
 * and strips one leading separator, giving a relative form. NormalizeFileSystemPath resolves a
 * local path through the Win32 GetFullPathNameW call, growing the buffer until the result fits.
 */
using System;
using System.Text;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ComponentModel = System.ComponentModel;
using IO = System.IO;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class PathNormalizer : IPathNormalizer
    {
        public string NormalizeNdPath(string ndPath)
        {
            if (string.IsNullOrWhiteSpace(ndPath))
            {
                // Null, empty and whitespace-only input is returned unchanged.
                return ndPath;
            }
            var normalizedPath = ndPath.Replace(IO.Path.AltDirectorySeparatorChar, IO.Path.DirectorySeparatorChar);
            // Only one leading separator is removed: on Windows "/docs/a.txt" becomes
            // "docs\a.txt", while "//x" becomes "\x".
            return normalizedPath[0].Equals(IO.Path.DirectorySeparatorChar) 
                ? normalizedPath.Substring(1) 
                : normalizedPath;
        }

        public string NormalizeFileSystemPath(string fileSystemFullPath)
        {
            int length;
            // preserve given length of the given path
            var requiredLength = fileSystemFullPath.Length + 1;
            StringBuilder sb;
            do
            {
                length = requiredLength;
                sb = new StringBuilder(length);
                // GetFullPathNameW returns 0 on failure, returns the needed buffer size (counting
                // the terminator) when the buffer is too short, and otherwise returns the copied
                // length. A result larger than the current capacity therefore repeats the call
                // with that size.
                requiredLength = (int)NativeMethods.GetFullPathNameW(fileSystemFullPath, (uint)sb.Capacity, sb, IntPtr.Zero);
                if (requiredLength == 0)
                {
                    throw new ComponentModel.Win32Exception("GetFullPathNameW function failed");
                }
            }
            while (requiredLength > length);

            return sb.ToString();
        }
    }
}
