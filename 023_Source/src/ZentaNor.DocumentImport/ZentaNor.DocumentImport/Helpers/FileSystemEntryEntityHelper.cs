namespace ZentaNor.DocumentImport.Helpers
{
    using EnsureThat;
    using ZentaNor.Checksum.Interfaces;
    using ZentaNor.DocumentImport.Configuration;
    using ZentaNor.DocumentImport.Contracts.Enumerations;
    using ZentaNor.DocumentImport.DAL.Models;
    using ZentaNor.DocumentImport.Interfaces;
    using System;
    using System.IO;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// Helper class contains helpful methods for working with <see cref="FileSystemEntryEntity"/> instances.
    /// </summary>
    internal class FileSystemEntryEntityHelper : IFileSystemEntryEntityHelper
    {
        /// <summary>
        /// An instance of <see cref="SanitizeNameConfiguration"/> to access file name sanitization configuration.
        /// </summary>
        private readonly SanitizeNameConfiguration configuration;

        /// <summary>
        /// An instance of <see cref="ContentHashConfiguration"/> to be sued to compute file content hash.
        /// </summary>
        private readonly ContentHashConfiguration contentHashConfiguration;

        /// <summary>
        /// An instance of <see cref="IFileSystemOperationWrapper"/> to perform with file operations.
        /// </summary>
        private readonly IFileSystemOperationWrapper fileSystemOperationWrapper;

        /// <summary>
        /// An instance of <see cref="IChecksumProvider"/> contract to get content hash of the file.
        /// </summary>
        private readonly IChecksumProvider checksumProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileSystemEntryEntityHelper"/> class.
        /// </summary>
        /// <param name="configuration">An instance of <see cref="SanitizeNameConfiguration"/> to access file name sanitization configuration.</param>
        /// <param name="contentHashConfiguration">An instance of <see cref="ContentHashConfiguration"/> to be sued to compute file content hash.</param>
        public FileSystemEntryEntityHelper(SanitizeNameConfiguration configuration, ContentHashConfiguration contentHashConfiguration, IChecksumProvider checksumProvider, IFileSystemOperationWrapper fileSystemOperationWrapper)
        {
            // Each dependency is checked once here, so the fields are never null afterwards.
            this.configuration = Ensure.Any.IsNotNull(configuration, nameof(configuration));
            this.contentHashConfiguration = Ensure.Any.IsNotNull(contentHashConfiguration, nameof(contentHashConfiguration));
            this.checksumProvider = Ensure.Any.IsNotNull(checksumProvider, nameof(checksumProvider));
            this.fileSystemOperationWrapper = Ensure.Any.IsNotNull(fileSystemOperationWrapper, nameof(fileSystemOperationWrapper));
        }

        /// <summary>
        /// Transform error code for logging purposes.
        /// </summary>
        /// <param name="errorCode">the error code to transform.</param>
        /// <returns>value from <see cref="ErrorCode"/>.</returns>
        public ErrorCode GetErrorCode(int errorCode)
        {
            // to avoid error IllegalParamValueSms in caller code
            if (!Enum.IsDefined(typeof(ErrorCode), errorCode))
            {
                // Any int that is not a declared member maps to Unknown, so callers never receive
                // an undeclared ErrorCode value.
                return ErrorCode.Unknown;
            }

            // The cast is reached only for declared values.
            return (ErrorCode)errorCode;
        }

        /// <summary>
        /// Gets file's properties.
        /// </summary>
        /// <param name="path">Path to the file.</param>
        /// <param name="calculateChecksum">Indicates the need to calculate checksum of the file.</param>
        /// <returns>Instance of <see cref="FileProperties"/> that retains metadata for specified file.</returns>
        /// <exception cref="ArgumentException"><paramref name="path"/> is <see langword="null" /> or <see cref="string.Empty"/>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="path"/>  is null.</exception>
        /// <exception cref="ArgumentException">Path is invalid.</exception>
        /// <exception cref="PathTooLongException">Path is too long.</exception>
        /// <exception cref="UnauthorizedAccessException">Caller did not have permissions required to read the file.</exception>
        /// <exception cref="InvalidOperationException"><paramref name="path"/> indicates directory.</exception>
        public FileProperties GetFileProperties(string path, bool calculateChecksum)
        {
            // fix for CA2208
            Ensure.String.IsNotNullOrEmpty(path, nameof(path));

            // Constructing a FileInfo does not touch the disk. Reading Attributes for a missing
            // path throws FileNotFoundException.
            var fileInfo = this.fileSystemOperationWrapper.GetFileInfo(path);
            // A FileInfo can be built over a directory, but its Length would then throw. Rejecting
            // it here gives a clear error instead.
            if (fileInfo.Attributes.HasFlag(System.IO.FileAttributes.Directory))
            {
                throw new InvalidOperationException("Directory is not valid argument: " + path + ".");
            }

            var fileProperties = new FileProperties
            {
                CreationTimeUtc = fileInfo.CreationTimeUtc,
                LastWriteTimeUtc = fileInfo.LastWriteTimeUtc,
                Length = fileInfo.Length,
            };

            if (calculateChecksum)
            {
                // The stream is disposed as soon as hashing finishes. CancellationToken.None means
                // hashing a large file cannot be interrupted.
                using (var fileStream = File.OpenRead(path))
                {
                    fileProperties.ContentHash = this.checksumProvider.GetChecksum(fileStream, this.contentHashConfiguration.Algorithm, this.contentHashConfiguration.OutputFormat, CancellationToken.None);
                    // The algorithm name is stored next to the hash, so a stored hash should only
                    // be compared with one computed by the same algorithm.
                    fileProperties.ContentHashAlgorithm = this.contentHashConfiguration.Algorithm.ToString();
                }
            }

            return fileProperties;
        }

        /// <summary>
        /// Prevent file from changing content
        /// </summary>
        /// <param name="documentPath">Path to the file to be locked</param>
        public IDisposable PreventDocumentFromChangingContent(string documentPath)
        {
            // Open with sharing write=false FileShare.ReadWrite = FileShare.Read
            return new FileStream(documentPath, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// Sanitizes the specified name for use in paths and URLs.
        /// </summary>
        /// <param name="name"><see cref="FileSystemEntryEntity"/> name.</param>
        /// <returns>The name that could be safely used in paths and URLs.</returns>
        /// <exception cref="ArgumentException"><paramref name="name"/> is <see langword="null" /> or <see cref="string.Empty"/>.</exception>
        public string ReplaceProhibitedCharacters(string name)
        {
            // fix for CA2208
            Ensure.String.IsNotNullOrEmpty(name, nameof(name));

            var tempName = new StringBuilder(name);

            // firstly delete unnecessary part of the name to avoid performing poorly performing
            // string replace operations for unnecessary part.
            if (tempName.Length > this.configuration.MaxNameLength)
            {
                // Truncation happens before replacement. Single-character replacements keep the
                // length and removals only shorten it, so the result never exceeds MaxNameLength
                // but may be shorter. For example, with a limit of 5, "ab:cdef" with ':' removed
                // becomes "ab:cd" and then "abcd". The result can also be empty if every character
                // is removed.
                tempName.Length = this.configuration.MaxNameLength;
            }

            // Replace characters
            foreach (var item in this.configuration.ProhibitedCharacters)
            {
                // Entries apply in configuration order. A replacement character written by one
                // entry can be replaced or removed by a later entry or by a range below.
                foreach (var character in item.Characters)
                {
                    if (item.Replacement.HasValue)
                    {
                        tempName.Replace(character, item.Replacement.Value);
                    }
                    else
                    {
                        // The string overload is used because the char overload cannot replace
                        // with nothing.
                        tempName.Replace(character.ToString(), string.Empty);
                    }
                }
            }

            // Replace ranges of characters
            foreach (var item in this.configuration.ProhibitedCharactersRanges)
            {
                for (var i = 0; i < tempName.Length; i++)
                {
                    // Both range bounds are inclusive.
                    if (tempName[i] >= item.Start && tempName[i] <= item.End)
                    {
                        if (item.Replacement.HasValue)
                        {
                            tempName[i] = item.Replacement.Value;
                        }
                        else
                        {
                            tempName.Remove(i, 1);
                            // Stepping back makes the character that shifted into position i be
                            // checked as well, so adjacent prohibited characters are all removed.
                            i--;
                        }
                    }
                }
            }

            return tempName.ToString();
        }
    }
}
