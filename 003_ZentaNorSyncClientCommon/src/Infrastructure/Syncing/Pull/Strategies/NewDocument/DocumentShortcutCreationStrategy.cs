/*
 * Creates a local shortcut to a document that already exists on disk instead of downloading it
 * again. Initialize must run first: it resolves the file-system name in the target folder, turns
 * that name into a shortcut name, and maps the target item's relative path to a full path.
 * CreateDocument then checks the name length and, while holding the caller's lock, picks a unique
 * path and writes the shortcut there.
 */
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Strategies.NewDocument
{
    public class DocumentShortcutCreationStrategy : IDocumentCreationStrategy
    {
        private readonly IPathHelper pathHelper;
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;

        private string shortcutInitialLocalName;
        private string shortcutFolderFullPath;
        private string shortcutTargetPath;

        public DocumentShortcutCreationStrategy(IPathHelper pathHelper, INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper)
        {
            this.pathHelper = pathHelper;
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
        }

        public DocumentShortcutCreationStrategy Initialize(ChangeCommand newDocumentChangeCommand, string shortcutFolderFullPath, SyncItem shortcutTargetDocumentSyncItem, string documentLocalName)
        {
            this.shortcutFolderFullPath = shortcutFolderFullPath;
            var actualLocalName = pathHelper.GetFileSystemName(documentLocalName, shortcutFolderFullPath);
            // This shortcut name, not the plain local name, is what the length check and the
            // unique-path lookup use later.
            shortcutInitialLocalName = pathHelper.GetFileOrShortcutName(actualLocalName, true);

            shortcutTargetPath = pathHelper.GetFileSystemFullPath(shortcutTargetDocumentSyncItem.RelativePath);

            return this;
        }

        public string CreateDocument(object parentContainerLock)
        {
            // An empty string, not an exception, tells the caller that the shortcut was skipped
            // because its path would be too long.
            if (pathHelper.CheckIfItemPathIsTooLongWithSupportedLongPaths(shortcutInitialLocalName, true))
                return string.Empty;

            // Picking the unique name and creating the shortcut share one lock, so two creations
            // in the same parent cannot pick the same free path.
            lock (parentContainerLock)
            {
                var shortcutFullPath = ndSyncFileSystemOperationHelper.GetUniqueFullPathToFile(shortcutFolderFullPath, shortcutInitialLocalName);
                ndSyncFileSystemOperationHelper.CreateShortcut(shortcutTargetPath, shortcutFullPath);

                return shortcutFullPath;
            }
        }
    }
}
