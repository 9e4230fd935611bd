/*
 * Decides whether a push action should be processed, rejecting any item whose relative path starts
 * with the quarantine folder prefix. Deletes are judged from the path text alone. Every other
 * action needs the item's full path resolved by IsPathToFile, then passes attribute filters: file
 * create, retry-create and update actions get the strictest checks, while other actions reject
 * hidden items and, for files, temporary Office and desktop.ini files.
 */
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System.IO;
using System.Linq;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push
{
    public class PushActionsFilter : IPushActionsFilter
    {
        private readonly IPathHelper pathHelper;
        private readonly IEnvironmentHelper environmentHelper;
        /// <summary>
        /// The trailing separator makes the prefix match only paths inside that folder, so
        /// "Quarantined ItemsX\a.txt" is not matched.
        /// </summary>
        private readonly string quarantineFolderRelativePath = $"Quarantined Items{Path.DirectorySeparatorChar}";

        public PushActionsFilter(IPathHelper pathHelper, IEnvironmentHelper environmentHelper)
        {
            this.pathHelper = pathHelper;
            this.environmentHelper = environmentHelper;
        }

        public bool CheckIfActionShouldBeProcessed(PushActionInfo pushActionInfo)
        {
            if (this.CheckIfActivityMadeWithinQuarantineFolder(pushActionInfo))
            {
                return false;
            }

            string itemFullPath = this.pathHelper.GetFileSystemFullPath(pushActionInfo.ItemRelativePath);

            // Deletes return before IsPathToFile is called, so they never reach the null rejection
            // below.
            if (this.CheckIfRemoveActivityPushAction(pushActionInfo))
            {
                // Example: "Docs\a.txt" has extension ".txt", so it is treated as a file and must
                // be trackable; "Docs\Sub" has none and counts as a folder removal. Either way,
                // the item is rejected if its path is too long.
                return (CheckIfFolderRemoved(itemFullPath) || this.CheckIfFileChangeIsTrackable(itemFullPath)) && !this.pathHelper.CheckIfItemPathIsTooLong(itemFullPath, !string.IsNullOrEmpty(Path.GetExtension(itemFullPath)));
            }

            var isItemFile = this.pathHelper.IsPathToFile(itemFullPath);

            // Null means the path could be classified neither as a file nor as a folder, so the
            // action is dropped.
            if (isItemFile == null)
            {
                return false;
            }

            // Tests the action's own IsItemFile flag, not the isItemFile value resolved above.
            if (this.CheckIfFileContentActivityPushAction(pushActionInfo))
            {
                return this.CheckIfFileContentActivityShouldBeProcessed(itemFullPath);
            }

            if (this.environmentHelper.IsHidden(itemFullPath))
            {
                return false;
            }

            // Folders pass once they are not hidden; files must also be trackable.
            return !isItemFile.Value || this.CheckIfFileChangeIsTrackable(itemFullPath);
        }

        private bool CheckIfActivityMadeWithinQuarantineFolder(PushActionInfo pushActionInfo)
        {
            return pushActionInfo.ItemRelativePath.StartsWith(quarantineFolderRelativePath);
        }

        private bool CheckIfFileContentActivityPushAction(PushActionInfo pushActionInfo)
        {
            var fileContentActivityPushActions = new[] { PushActionType.Create, PushActionType.RetryCreate, PushActionType.Update };

            return pushActionInfo.IsItemFile && fileContentActivityPushActions.Contains(pushActionInfo.ActionType);
        }

        private bool CheckIfFileContentActivityShouldBeProcessed(string fileFullPath)
        {
            try
            {
                return !this.environmentHelper.IsHidden(fileFullPath) &&
                       !this.environmentHelper.IsSystemFile(fileFullPath) &&
                       !this.environmentHelper.IsShortcut(fileFullPath) &&
                       !this.environmentHelper.IsTemporaryOfficeFile(fileFullPath) &&
                       !this.environmentHelper.IsDesktopIniFile(fileFullPath);

            }
            catch (IOException)
            {
                // An IOException from any attribute check drops the action rather than
                // propagating.
                return false;
            }
        }

        private bool CheckIfRemoveActivityPushAction(PushActionInfo pushActionInfo)
        {
            return pushActionInfo.ActionType.IsDelete();
        }

        private bool CheckIfFolderRemoved(string removedItemFullPath)
        {
            // Only the extension is examined, so a deleted file named "README" also counts as a
            // folder.
            return string.IsNullOrWhiteSpace(Path.GetExtension(removedItemFullPath));
        }

        private bool CheckIfFileChangeIsTrackable(string fileFullPath)
        {
            return !this.environmentHelper.IsTemporaryOfficeFile(fileFullPath) && !this.environmentHelper.IsDesktopIniFile(fileFullPath);
        }
    }
}
