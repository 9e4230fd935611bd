namespace ZentaNor.Client.Common.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using ZentaNor.Client.Common.Contracts.Infrastructure;
    using ZentaNor.Client.Common.Contracts.Interfaces;
    using ZentaNor.Client.Common.Properties;

    /// <summary>
    /// Helper class for basic file operations
    /// </summary>
    public class FileInfoHelper : IFileInfoHelper
    {
        /// <summary>
        /// Maximum number of retries if an access to file failed
        /// </summary>
        private const int IoRetryCount = 3;

        /// <summary>
        /// Timeout before a next retry attempt
        /// </summary>
        private const int FileReadRetryTimeout = 500;
        
        /// <summary>
        /// Maximum size of file for V1 files upload
        /// </summary>
        public static readonly long MaxFileSizeForV1Upload = 2147483648;

        /// <summary>
        /// Maximum size of file for V3 documents upload
        /// </summary>
        public static readonly long MaxDocumentUploadFileSize = 53687091200;

        // Microsoft RestrictedExtension: https://docs.microsoft.com/en-us/onedrive/developer/rest-api/concepts/addressing-driveitems?view=odsp-graph-online#restricted-and-reserved-names
        // PLEASE UPDATE IN CASE OF ANY CHANGES
        /// <summary>
        /// Restricted File Extensions for upload
        /// </summary>
        private static readonly List<string> UploadRestrictedExtension = new List<string>
        {
            ".exe", ".com", ".bat", ".js", ".vbs", ".pif", ".cmd", ".dll", ".ocx", ".pwl", ".msi"
        };

        /// <summary>
        /// Maximum size of file for Attachment upload
        /// </summary>
        public static readonly long MaxAttachmentUploadFileSize = 2147483648;

        /// <summary> Get last write time in UTC for the file </summary>
        /// <param name="fileName">File path</param>
        /// <returns>Last write time</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public DateTime GetLastWriteTimeUtc(string fileName)
        {
            // For a missing file this returns a fixed sentinel time instead of throwing, so an
            // exception cannot be used to detect absence.
            return File.GetLastWriteTimeUtc(fileName);
        }
        
        /// <summary> Get creation time in UTC for the file </summary>
        /// <param name="fileName">File path</param>
        /// <returns>Creation time</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public DateTime GetCreationTimeUtc(string fileName)
        {
            return File.GetCreationTimeUtc(fileName);
        }
        
        /// <summary> Sets the date and time, in coordinated universal time (UTC), that the last write was made to the specified file. </summary>
        /// <param name="path">The file for which to set the date and time information.</param>
        /// <param name="lastWriteTimeUtc">A DateTime containing the value to set for the last write date and time of path. This value is expressed in UTC time.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void SetLastWriteTimeUtc(string path, DateTime lastWriteTimeUtc)
        {
            File.SetLastWriteTimeUtc(path, lastWriteTimeUtc);
        }

        /// <summary> Get last write time in UTC for the file in ticks </summary>
        /// <param name="fileName">File path</param>
        /// <returns>Last write time in ticks</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public long GetLastWriteTimeTicksUtc(string fileName)
        {
            // Ticks are 100-nanosecond units, so comparing them keeps the full precision of the
            // stored timestamp.
            return File.GetLastWriteTimeUtc(fileName).Ticks;
        }

        /// <summary> Removes read-only attribute of the file </summary>
        /// <param name="fileName">File (path)</param>
        public void ResetReadOnlyAttribute(string fileName)
        {
            var attributes = File.GetAttributes(fileName);
            // Attributes are written back only when the flag is set, so files that are already
            // writable are left untouched.
            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                File.SetAttributes(fileName, attributes & ~FileAttributes.ReadOnly);
            }
        }

        /// <summary>
        /// Applies readonly attribute to the file
        /// </summary>
        /// <param name="fileName">File to apply readonly attribute</param>
        public void SetReadOnlyAttribute(string fileName)
        {
            var attributes = File.GetAttributes(fileName);
            // OR-ing keeps every other attribute, such as Hidden or Archive, as it was.
            File.SetAttributes(fileName, attributes | FileAttributes.ReadOnly);
        }

        /// <summary>
        /// Checks if a file exists
        /// </summary>
        /// <param name="path">Path to file</param>
        /// <returns>True if exists</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool Exists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// Copies a file
        /// </summary>
        /// <param name="sourceFileName">The path of the file to copy.</param>
        /// <param name="destFileName">The path to copy to.</param>
        /// <param name="overwrite">true to overwrite an existing file; otherwise, false.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Copy(string sourceFileName, string destFileName, bool overwrite)
        {
            File.Copy(sourceFileName, destFileName, overwrite);
        }

        /// <summary>
        /// Moves a file
        /// </summary>
        /// <param name="sourceFileName">The name of the file to move.</param>
        /// <param name="destFileName">The name of the destination file.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Move(string sourceFileName, string destFileName)
        {
            // File.Move throws IOException when the destination already exists; this overload has
            // no overwrite option.
            File.Move(sourceFileName, destFileName);
        }

        /// <summary>
        /// Deletes a file
        /// </summary>
        /// <param name="fileName">The name of the file to be deleted.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void Delete(string fileName)
        {
            // File.Delete does not throw when the file is missing, only when the folder in the
            // path is missing.
            File.Delete(fileName);
        }

        /// <summary>
        /// Checks if a folder exists
        /// </summary>
        /// <param name="path">Folder's path to check</param>
        /// <returns>True if folder exists</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public bool FolderExists(string path)
        {
            return Directory.Exists(path);
        }
        
        /// <summary>
        /// Retries action in case IOException
        /// </summary>
        /// <param name="action">Action to retry if it fails</param>
        public void IORetry(Action action)
        {
            // The count covers all attempts, not just retries: three tries with two 500 ms pauses,
            // about one second of waiting at most.
            int retryCount = IoRetryCount;
            while (true)
            {
                try
                {
                    action();
                    break;
                }
                catch (IOException)
                {
                    // Only IOException is retried; any other exception leaves the loop at once.
                    // Because of the pre-decrement, the third failure reaches the throw.
                    if (--retryCount > 0)
                    {
                        // Thread.Sleep blocks the calling thread for the whole pause.
                        System.Threading.Thread.Sleep(FileReadRetryTimeout);
                        continue;
                    }

                    // The bare throw keeps the stack trace of the last failed attempt.
                    throw;
                }
            }
        }
        
        /// <summary> Gets the size of the file </summary>
        /// <param name="filePath">File path</param>
        /// <returns>File size in bytes</returns>
        public long GetFileSize(string filePath)
        {
            var fi = new FileInfo(filePath);
            // Length throws FileNotFoundException when the path is missing or names a folder.
            return fi.Length;
        }
        
        /// <summary>
        /// Gets path to a new temp file, it also can create the file itselft
        /// </summary>
        /// <param name="createFile">Flag to create new file</param>
        /// <returns>Path to temp file</returns>
        public string GetTempFileName(bool createFile = true)
        {
            // GetRandomFileName gives an 8.3 style name with a random extension, such as
            // "abcdefgh.ijk". Uniqueness is likely but not checked.
            var tempFilePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            if (createFile)
            {
                // File.Create truncates a file that already exists at the path. Disposing at once
                // releases the handle so callers can open the file themselves.
                File.Create(tempFilePath).Dispose();
            }

            return tempFilePath;
        }

        /// <inheritdoc/>
        public DateTime GetLastAccessTimeUtc(string filePath)
        {
            return File.GetLastAccessTimeUtc(filePath);
        }

        /// <summary>
        /// Gets path to a new temp file, it also can create the file itselft
        /// </summary>
        /// <param name="fileExtension">File extension, could be null</param>
        /// <param name="createFile">Flag to create new file</param>
        /// <returns>Path to temp file</returns>
        public string GetTempFileName(string fileExtension, bool createFile = true)
        {
            // The file is not created here, otherwise a stray file with the random extension would
            // remain after the extension is changed.
            var tempFilePath = this.GetTempFileName(false);
            // ChangeExtension replaces the random extension and adds a dot if missing:
            // "k3j2h1g0.x9z" with "pdf" becomes "k3j2h1g0.pdf". A null extension removes it
            // entirely.
            tempFilePath = Path.ChangeExtension(tempFilePath, fileExtension);

            if (createFile)
            {
                File.Create(tempFilePath).Dispose();
            }

            return tempFilePath;
        }

        /// <summary> 
        /// Gets file extension without '.'
        /// </summary>
        /// <returns>File extension</returns>
        public string GetFileExtension(string filePath)
        {
            return filePath.GetFileExtensionWithoutDot();
        }
        
        /// <summary> Opens file for read </summary>
        /// <param name="path">The file to open for reading.</param>
        /// <returns>
        /// A read-only <see cref="T:System.IO.FileStream"/> on the specified path
        /// </returns>
        public FileStream OpenRead(string path)
        {
            return File.OpenRead(path);
        }

        /// <summary>
        /// Get whether or not the specified path string contains a file name extension.
        /// </summary>
        /// <param name="path">The path to search for an extension.</param>
        /// <returns>true if the character that defines a file name extension is present in path; otherwise, false.</returns>
        public bool HasExtension(string path)
        {
            return Path.HasExtension(path);
        }

        /// <summary>
        /// Gets file and folder names inside folder
        /// </summary>
        /// <returns>File and folder names</returns>
        public IEnumerable<string> GetFileSystemEntries(string folderPath)
        {
            return Directory.GetFileSystemEntries(folderPath);
        }
        
        /// <summary>
        /// Returns the file name of the specified path string without the extension
        /// </summary>
        /// <param name="filePath">The path of the file</param>
        /// <returns>The string returned by GetFileName, minus the last period (.) and all characters following it.</returns>
        public string GetFileNameWithoutExtension(string filePath)
        {
            return Path.GetFileNameWithoutExtension(filePath);
        }

        /// <summary>
        /// Returns the file name and extension of the specified path string.
        /// </summary>
        /// <param name="filePath">The path string from which to obtain the file name and extension.</param>
        /// <returns>The characters after the last directory character in path.</returns>
        public string GetFileName(string filePath)
        {
            return Path.GetFileName(filePath);
        }
        
        /// <summary>
        /// Gets parent folder path 
        /// Example: ''c:\Temp\ndtemp\bb6b6879-0f10-4289-a6e6-9716c6164e7c\c72d61e8-d09f-4e31-9080-df42404eac62\1431_2015'' => 
        /// '<c:\Temp\ndtemp\bb6b6879-0f10-4289-a6e6-9716c6164e7c\c72d61e8-d09f-4e31-9080-df42404eac62>'
        /// </summary>
        /// <param name="filePath">File path</param>
        /// <returns>Folder path which is parent for the file</returns>
        public string GetParentFolder(string filePath)
        {
            // Only Path.DirectorySeparatorChar is searched, so '/' separators are ignored on
            // Windows. With no separator the index is -1 and Substring throws
            // ArgumentOutOfRangeException. A trailing separator is just cut off: "c:\a\" gives
            // "c:\a".
            var index = filePath.LastIndexOf(Path.DirectorySeparatorChar);
            return filePath.Substring(0, index);
        }
        
        /// <summary>
        /// Checks whether file ok to upload
        /// </summary>
        /// <param name="path">File path</param>
        /// <param name="fileValidationError">File validation error</param>
        /// <returns>Check result</returns>
        public bool CheckFileCanBeUploaded(string path, out string fileValidationError)
        {
            // The checks run in order and only the first failure is reported. On success the
            // result is true and the error stays an empty string.
            var isCorrect = true;

            var file = new FileInfo(path);
            fileValidationError = string.Empty;

            // Exists must be checked before Length, which throws for a missing file.
            // FileInfo.Exists is false for a folder path as well.
            if (!file.Exists)
            {
                isCorrect = false;
                fileValidationError = Resources.FileNotExistsUploadErrorMessage;
            }
            else if (file.Length <= 0)
            {
                // Length is never negative, so this branch catches empty files only.
                isCorrect = false;
                fileValidationError = Resources.ZeroBytesFileUploadErrorMessage;
            }
            else if (file.Length > MaxDocumentUploadFileSize)
            {
                // The limit here is MaxDocumentUploadFileSize, 53687091200 bytes (50 × 1024³, i.e.
                // 50 GiB), not the V1 or attachment limit.
                isCorrect = false;
                fileValidationError = Resources.FileTooBigUploadErrorMessage;
            }
            else if (string.IsNullOrWhiteSpace(file.Extension)
                     || UploadRestrictedExtension.Contains(file.Extension, StringComparer.OrdinalIgnoreCase))
            {
                // Also guards from windows folders
                isCorrect = false;
                // Extension includes the dot and is matched case-insensitively, so "setup.EXE" is
                // rejected. A name without a dot, or ending in one, has an empty extension and is
                // rejected too. Only the last extension counts: "a.exe.txt" passes.
                fileValidationError = Resources.FileExtensionsIsUnsupportedUploadErrorMessage;
            }
            
            return isCorrect;
        }

        /// <summary>
        /// Writes all the lines to a file
        /// </summary>
        /// <param name="path">A path to the file</param>
        /// <param name="lines">Set of lines</param>
        public void WriteAllLines(string path, IEnumerable<string> lines)
        {
            // Any existing content at the path is replaced.
            File.WriteAllLines(path, lines);
        }

        /// <summary> Creates folder by path </summary>
        /// <param name="directoryPath">Folder path</param>
        public void CreateDirectoryIfDoesNotExist(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                // CreateDirectory also creates every missing parent folder on the way.
                Directory.CreateDirectory(directoryPath);
            }
        }
        
        /// <summary> Deletes a folder </summary>
        /// <param name="path">Folder path to delete</param>
        /// <param name="recursive">Indicates should it be recursive</param>
        public void DeleteDirectory(string path, bool recursive)
        {
            // Without recursive, Directory.Delete throws IOException for a non-empty folder.
            Directory.Delete(path, recursive);
        }
        
        /// <summary>
        /// Create temp directory
        /// </summary>
        /// <param name="directoryName">Directory name to be created</param>
        /// <returns>Temp folder path</returns>
        public string CreateDirectoryInTemp(string directoryName)
        {
            // If directoryName is rooted, Path.Combine returns it unchanged and the folder is
            // created outside the temp path.
            var directoryPath = Path.Combine(Path.GetTempPath(), directoryName);
            // An existing folder is not an error; it is reused with whatever it already holds.
            Directory.CreateDirectory(directoryPath);
            return directoryPath;
        }

        /// <summary>
        /// Create file in directory
        /// </summary>
        /// <param name="directory">Directory where file is to be created</param>
        /// <param name="fileName">File name to create</param>
        /// <returns>Full file path</returns>
        public string CreateFile(string directory, string fileName)
        {
            var filePath = Path.Combine(directory, fileName);
            // An existing file of that name is truncated to zero bytes.
            System.IO.File.Create(filePath).Dispose();
            return filePath;
        }
    }
}
