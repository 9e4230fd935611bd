/*
 * Declares create, copy, move and delete operations on files and folders, each addressed by full
 * path.
 */
using System.Text;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IFileSystemOperationHelper
    {
        void CreateFolder(string folderFullPath);

        void CreateFile(string fileFullPath);

        /// <summary>
        /// encoding defaults to null, so a caller can write the text data without choosing an
        /// encoding.
        /// </summary>
        void CreateFile(string fileFullPath, string data, Encoding encoding = null);

        void CopyFile(string sourceFileFullPath, string targetFileFullPath, bool overwrite);

        void MoveFile(string sourceFileFullPath, string fileDestinationFullPath);

        void MoveFolder(string folderSourceFullPath, string folderDestinationFullPath);

        void DeleteFile(string fileFullPath);

        void DeleteFolder(string folderFullPath, bool recursive);
    }
}
