/*
 * Declares create, exists, read and delete operations on a named alternate data stream of a
 * file-system item. It also declares lookups that search a parent folder for an item whose stream
 * holds a given value, or check that one item's stream has that value.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IAlternateDataStreamManager
    {
        void CreateAltStream(string itemPath, string altStreamName, string value);

        bool ExistsAltStream(string itemPath, string altStreamName);

        string ReadAltStream(string itemPath, string altStreamName);

        void DeleteAltStream(string itemPath, string altStreamName);

        string FindItemByAlternateStreamValue(string itemParentFolderFullPath, string altStreamName, string altStreamValue);

        bool DoesItemWithSpecifiedAlternateStreamExist(string itemFullPath, string alternateStreamName, string alternateStreamValue);
    }
}
