using System;

namespace ZentaNor.Client.Common.Interfaces
{
    /// <summary>
    /// Every time here is UTC. The ticks variant returns the same write time as a long.
    /// </summary>
    public interface IFileInfoHelper
    {
        /// <summary>
        ///  Gets the last write time for a file or directory, in UTC time.
        /// </summary>
        /// <param name="fileName">The file or directory for which to obtain write date and time information.</param>
        /// <returns>The last write time for a file or directory, in UTC time.</returns>
        DateTime GetLastWriteTimeUtc(string fileName);

        /// <summary>
        ///  Sets the last write time for a file or directory, in UTC time.
        /// </summary>
        /// <param name="path">The file or directory for which to set write date and time information.</param>
        /// <param name="lastWriteTimeUtc">The UTC time.</param>
        void SetLastWriteTimeUtc(string path, DateTime lastWriteTimeUtc);
        
        /// <summary>
        /// Gets last write time of the file in UTC, as a number of ticks
        /// </summary>
        /// <param name="fileName">File or directory for which to obtain last write time</param>
        /// <returns>Last write time of the file in UTC, as a number of ticks</returns>
        long GetLastWriteTimeTicksUtc(string fileName);

        /// <summary>
        /// ResetReadOnlyAttribute and SetReadOnlyAttribute form a pair. Both take the file name
        /// only.
        /// </summary>
        void ResetReadOnlyAttribute(string fileName);

        void SetReadOnlyAttribute(string fileName);
        bool Exists(string path);
        /// <summary>
        /// overwrite has no default, so every call site decides whether an existing destination may
        /// be replaced.
        /// </summary>
        void Copy(string sourceFileName, string destFileName, bool overwrite);
        bool FolderExists(string path);
    }
}
