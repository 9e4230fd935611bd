/*
 * Builds a local path for an item under a root folder from the item's relative path and name. It
 * throws when the result resolves outside that root.
 */
using System;
using System.IO;

using ZentaNor.Rest.Client.DTO;

namespace ZentaNor.Rest.Client.Helpers
{
    public class PathHelper
    {
        public static string GetFullPath(string rootFolderPath, NdChangeCommand command)
        {
            return GetFullPath(rootFolderPath, command.Path, command.Name ?? string.Empty);
        }

        /// <summary>
        /// One leading separator is dropped so Path.Combine does not treat path as rooted and
        /// discard the root. path must not be null, because its Length is read.
        /// </summary>
        public static string GetFullPath(string rootFolderPath, string path, string name)
        {
            var fullPath = Path.Combine(
                rootFolderPath,
                path.Length > 0 && (path[0] == Path.DirectorySeparatorChar || path[0] == Path.AltDirectorySeparatorChar)
                    ? path.Substring(1)
                    : path,
                name ?? string.Empty);

            EnsureWithinRoot(rootFolderPath, fullPath);

            return fullPath;
        }

        private static void EnsureWithinRoot(string rootFolderPath, string fullPath)
        {
            // Both paths are made absolute and stripped of trailing separators before comparing;
            // an empty root or target means the current directory.
            string root = Path.GetFullPath(string.IsNullOrEmpty(rootFolderPath) ? "." : rootFolderPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string target = Path.GetFullPath(string.IsNullOrEmpty(fullPath) ? "." : fullPath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            // Accepts the root itself or anything beneath it, ignoring case. The added separator
            // keeps C:\data2 from passing as inside C:\data, and a path such as ..\x that climbs
            // out of the root throws.
            if (!string.Equals(target, root, StringComparison.OrdinalIgnoreCase)
                && !target.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("The resolved path lies outside the root folder.");
            }
        }
    }
}
