namespace ZentaNor.DocumentImport.Helpers
{
    using ZentaNor.DocumentImport.Interfaces;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// An implementation of the <see cref="IFileSystemOperationWrapper"/> interface.
    /// </summary>
    public class FileSystemOperationWrapper : IFileSystemOperationWrapper
    {
        /// <summary>
        /// Returns the file name with extensions of the specified path.
        /// </summary>
        /// <param name="path">The path string from which to get the file name and extensions.</param>
        /// <returns>The characters after the last directory character in path.</returns>
        public string GetFileName(string path)
        {
            // Returns null for a null path and an empty string when the path ends in a directory
            // separator.
            return Path.GetFileName(path);
        }

        /// <summary>
        /// Returns the file name of the specified path without the extension.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        /// <returns>The string returned by GetFileName(String), minus the last period (.) and all characters following it.</returns>
        public string GetFileNameWithoutExtension(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }

        public string GetExtension(string path)
        {
            // The result includes the leading dot. It is empty when there is no extension.
            return Path.GetExtension(path);
        }

        public FileInfo GetFileInfo(string path)
        {
            return new FileInfo(path);
        }

        public bool IsFileExist(string path)
        {
            // Exists is false for a missing file and also for a directory at that path, and it
            // does not throw.
            return this.GetFileInfo(path).Exists;
        }

        public void CreateDirectoryIfNotExists(string directoryPath)
        {
            // Create the directory if it doesn't exist
            if (!Directory.Exists(directoryPath))
            {
                // CreateDirectory also creates any missing parent directories.
                Directory.CreateDirectory(directoryPath);
            }
        }

        public IEnumerable<string> GetDirectories(string path, string searchPattern, SearchOption searchOption)
        {
            if (Directory.Exists(path))
            {
                // Only the last segment of each directory is returned, not full paths. A missing
                // root yields an empty list instead of DirectoryNotFoundException.
                return Directory.GetDirectories(path, searchPattern, searchOption).Select(i => new DirectoryInfo(i).Name);
            }

            return new List<string>();
        }

        public IEnumerable<string> GetDirectoryFiles(string path, string searchPattern, SearchOption searchOption)
        {
            if (Directory.Exists(path))
            {
                // Names come back without extensions, so "a.txt" and "a.pdf" both yield "a" and
                // duplicates are possible.
                return Directory.GetFiles(path, searchPattern, searchOption).Select(i => Path.GetFileNameWithoutExtension(i));
            }

            return new List<string>();
        }
        
        public string GetFileExtensionWithoutDot(string fileName)
        {
            var extension = Path.GetExtension(fileName);
            // For example "report.pdf" gives "pdf", and "archive" gives an empty string. A null
            // file name stays null.
            if (!string.IsNullOrWhiteSpace(extension) && extension.StartsWith("."))
            {
                extension = extension.Substring(1);
            }

            return extension;
        }

        public Stream OpenRead(string path)
        {
            return File.OpenRead(path);
        }

        public long GetFileLength(string path)
        {
            // Length throws FileNotFoundException for a missing file or a directory.
            return this.GetFileInfo(path).Length;
        }
    }
}
