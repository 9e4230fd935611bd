/*
 * Stores, reads and removes short text values in NTFS alternate data streams on files or folders
 * through the Trinet library, and finds an item in a folder by such a value. Every public method
 * goes through GetAlternateDataStream. For a blank path or stream name that helper gives null, so
 * the calls become no-ops, false or null without reaching the file system.
 */
using System.IO;
using System.Linq;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using Trinet.Core.IO.Ntfs;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class AlternateDataStreamManager : IAlternateDataStreamManager
    {
        private readonly IEnvironmentHelper environmentHelper;
        private readonly IPathHelper pathHelper;

        public AlternateDataStreamManager(IEnvironmentHelper environmentHelper, IPathHelper pathHelper)
        {
            this.environmentHelper = environmentHelper;
            this.pathHelper = pathHelper;
        }

        /// <summary>
        /// Deletes any existing stream first, so the new value replaces the old content. A blank or
        /// whitespace value writes nothing and leaves an existing stream untouched.
        /// </summary>
        public void CreateAltStream(string itemPath, string altStreamName, string value)
        {
            AlternateDataStreamInfo altStreamInfo = GetAlternateDataStream(itemPath, altStreamName);
            if (altStreamInfo != null && !string.IsNullOrWhiteSpace(value))
            {
                if (altStreamInfo.Exists)
                {
                    altStreamInfo.Delete();
                }

                using (FileStream stream = altStreamInfo.OpenWrite())
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    writer.Write(value);
                }
            }
        }

        public bool ExistsAltStream(string itemPath, string altStreamName)
        {
            AlternateDataStreamInfo altStreamInfo = GetAlternateDataStream(itemPath, altStreamName);
            return altStreamInfo != null && altStreamInfo.Exists;
        }

        /// <summary>
        /// Returns the whole stream as text, or null when the stream is missing or the arguments
        /// are blank.
        /// </summary>
        public string ReadAltStream(string itemPath, string altStreamName)
        {
            AlternateDataStreamInfo altStreamInfo = GetAlternateDataStream(itemPath, altStreamName);
            if (altStreamInfo != null && altStreamInfo.Exists)
            {
                using (TextReader textReader = altStreamInfo.OpenText())
                {
                    return textReader.ReadToEnd();
                }
            }

            return null;
        }

        public void DeleteAltStream(string itemPath, string altStreamName)
        {
            AlternateDataStreamInfo altStreamInfo = GetAlternateDataStream(itemPath, altStreamName);
            if (altStreamInfo != null && altStreamInfo.Exists)
            {
                altStreamInfo.Delete();
            }
        }

        /// <summary>
        /// Scans only the immediate children of the folder, files and folders alike, reading one
        /// stream per child. Returns the first child whose stream text equals the value, or null
        /// when none matches.
        /// </summary>
        public string FindItemByAlternateStreamValue(string itemParentFolderFullPath, string altStreamName, string altStreamValue)
        {
            string itemFullPath = environmentHelper
                .EnumerateFileSystemEntries(itemParentFolderFullPath, SearchOption.TopDirectoryOnly)
                .FirstOrDefault(itemPath => ReadAltStream(itemPath, altStreamName) == altStreamValue);

            return itemFullPath;
        }

        /// <summary>
        /// An item that is neither a folder nor a file gives false before any stream is read.
        /// Otherwise plain string equality is used, so a null expected value matches an existing
        /// item that lacks the stream.
        /// </summary>
        public bool DoesItemWithSpecifiedAlternateStreamExist(string itemFullPath, string alternateStreamName, string alternateStreamValue)
        {
            if (!pathHelper.DirectoryExists(itemFullPath) && !pathHelper.FileExists(itemFullPath))
            {
                return false;
            }

            return ReadAltStream(itemFullPath, alternateStreamName) == alternateStreamValue;
        }

        private AlternateDataStreamInfo GetAlternateDataStream(string itemPath, string altStreamName)
        {
            if (string.IsNullOrWhiteSpace(itemPath) || string.IsNullOrWhiteSpace(altStreamName))
            {
                return null;
            }

            return FileSystem.GetAlternateDataStream(itemPath, altStreamName);
        }
    }
}
