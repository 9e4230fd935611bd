/*
 * Declares path operations for the sync folder: mapping item names to file system names and full
 * paths, converting between short and long path forms, checking existence, and fitting names
 * within path length limits by truncation or by the GetFullPathWithIterator overloads. It repeats
 * the root folder path and name properties of the location provider contract.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
	public interface IPathHelper
	{
		string NdSyncRootFolderPath { get; }
		string RootFolderName { get; }

		string GetFileSystemName(string itemNdName, string folderFullLocalPath);
		string GetFileSystemFullPath(string parentContainerPath, string itemName);
        string CombinePathAndName(string itemFullPath, string itemName);
        string GetFileSystemFullPath(string itemLocalRelativePath);
		/// <summary>
		/// Returns a nullable bool, so callers must handle a third state besides file and folder.
		/// </summary>
		bool? IsPathToFile(string path);
        bool CheckIfShortFileSystemPath(string fileSystemPath);
		bool CheckIfShortPathName(string fileSystemItemName);

		string GetFileSystemLongPath(string fileSystemShortPath);
		string GetFileSystemShortPath(string fileSystemLongPath);
		string GetItemShortPathName(string itemFullPath);
		string GetRootDocPath(string fullDocPath);
		string GetRenamedItemPreviousPath(string renamedItemRelativePath, string itemPreviousName);
		string UpdateChildPathAfterFolderRenaming(string childItemPath, string folderOldPath, string folderNewPath);
		bool DirectoryExists(string path);
		bool FileExists(string path);
		string GetFileOrShortcutName(string fileName, bool isShortcut);
		bool CheckIfItemPathIsTooLong(string itemFullPath, bool isItemFile);
		/// <summary>
		/// Unlike the other length checks, this one takes a storage and a user identifier, so an
		/// implementation can consult stored items beyond the paths passed in.
		/// </summary>
		bool DoesChangedFolderFitInFileSystemPathLengthLimits(string folderNewFullPath, string folderOldLocalRelativePath, string folderNewLocalRelativePath, string userId, INdSyncStorage ndSyncStorage);
		/// <summary>
		/// A variant of CheckIfItemPathIsTooLong for when long paths are in use;
		/// AreLongPathsSupported is the matching query.
		/// </summary>
		bool CheckIfItemPathIsTooLongWithSupportedLongPaths(string itemFullPath, bool isItemFile);
		string GetTruncatedName(string itemName, string id, bool isItemFile);
		string GetTruncatedNameForUnofficialVersion(string itemName);
		string GetTruncatedNameForDocumentCopy(string itemName);
		string GetTruncatedNameForUnsavedDocument(string itemName);
		string GetFullPathWithIterator(string itemPath, SyncItem syncItem);
		string GetFullPathWithIterator(string itemPath, NdContainer ndContainerInfo);
		/// <summary>
		/// isShortcut is optional and defaults to null, which leaves the choice to the
		/// implementation when the caller does not say.
		/// </summary>
		int GetLengthOfCharactersAllowedForFileName(string itemFullPath, bool isItemFile, bool? isShortcut = null);
		bool AreLongPathsSupported();
	}
}
