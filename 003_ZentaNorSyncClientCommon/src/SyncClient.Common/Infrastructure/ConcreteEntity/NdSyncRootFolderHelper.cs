/*
 * Keeps the shared sync root folder on disk matched to whichever user is signed in, and keeps that
 * folder's stored sync state consistent with what is on disk. AdjustRootFolders reads the user's
 * SyncInfo record and the record that currently owns the shared root path. When they differ, it
 * renames the previous owner's folder aside to a per-user name built from initials, then creates
 * or moves back the current user's folder into the shared path and saves both records in one call.
 * CheckNdSyncFolderContent makes sure the root exists. If the root has no subfolders, it purges
 * the user's stored items, containers and change commands and may re-register the replica; it then
 * locks the folder. Every rename goes through a retry dialog on IOException, and a Quick Access
 * pin or a Links shortcut is added last.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows;
    using Client.Common.Contracts.Interfaces;
    using DAL.Models;
    using EnsureThat;
    using AbstractEntity;
    using DAL;
    using NDSyncStorageSynchronizer.Interfaces;
    using NDSyncStorageSynchronizer.Model;
    using Properties;
    using Microsoft.Practices.Unity;
    using IEnvironmentHelper = ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity.IEnvironmentHelper;

    /// <inheritdoc/>
    public class NdSyncRootFolderHelper : INdSyncRootFolderHelper
    {
        /// <summary>
        /// The first placeholder takes the root folder name and the second a suffix. A root named
        /// "Docs" with initials "JD" gives "Docs (JD)", and with "old" gives "Docs (old)".
        /// </summary>
        private const string UserNdSyncRootFolderNameFormat = "{0} ({1})";

        private readonly IPathHelper pathHelper;
        private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
        private readonly IEnvironmentHelper environmentHelper;
        private readonly IDialogFactory dialogFactory;
        private readonly IUserAdapter userAdapter;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IUnityContainer unityContainer;
        private readonly INdSyncReplicaManager ndSyncReplicaManager;
        private readonly IContainersToSynchronizeManager containersToSynchronizeManager;
        private readonly IDirectoryAccessManager directoryAccessManager;
        private readonly ISynchronizationFactory<List<SyncItem>> synchronizationFactory;

        /// <summary>
        /// These three values are read from pathHelper once, in the constructor, so every method
        /// below works against the same root path for this instance's lifetime.
        /// </summary>
        private readonly string ndSyncRootFolderPath;
        private readonly string ndSyncRootFolderName;
        private readonly string parentFolderOfNdSyncRootFolder;

        /// <summary>
        /// Initializes a new instance of the <see cref="NdSyncRootFolderHelper"/> class.
        /// </summary>
        public NdSyncRootFolderHelper(
            IUnityContainer unityContainer,
            IPathHelper pathHelper,
            INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
            IEnvironmentHelper environmentHelper,
            IUserAdapter userAdapter,
            IDialogFactory dialogFactory,
            INdSyncReplicaManager ndSyncReplicaManager,
            IContainersToSynchronizeManager containersToSynchronizeManager,
            IDirectoryAccessManager directoryAccessManager,
            IExceptionLogger exceptionLogger,
            ISynchronizationFactory<List<SyncItem>> synchronizationFactory)
        {
            this.unityContainer = unityContainer;
            this.pathHelper = pathHelper;
            this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
            this.environmentHelper = environmentHelper;
            this.userAdapter = userAdapter;
            this.dialogFactory = dialogFactory;
            this.ndSyncReplicaManager = ndSyncReplicaManager;
            this.containersToSynchronizeManager = containersToSynchronizeManager;
            this.directoryAccessManager = directoryAccessManager;
            this.exceptionLogger = exceptionLogger;
            this.synchronizationFactory = synchronizationFactory;

            this.ndSyncRootFolderPath = pathHelper.NdSyncRootFolderPath;
            this.ndSyncRootFolderName = pathHelper.RootFolderName;
            // Renamed-aside folders (per-user and "old") are placed beside the root, in this
            // parent folder.
            this.parentFolderOfNdSyncRootFolder = Path.GetDirectoryName(this.ndSyncRootFolderPath);
        }

        /// <inheritdoc/>
        public void AdjustRootFolders()
        {
            // Result blocks until the async lookup finishes. With no signed-in user, nothing is
            // changed and no icon is created.
            var user = this.userAdapter.GetCurrentUserInfo().Result;
            if (user == null)
                return;

            using (var context = this.unityContainer.Resolve<INdSyncStorage>())
            {
                // Find looks the record up by its primary key. Null means this user has no record
                // yet.
                var userSynchronizationInformation = context.SyncInfos.Find(user.Id);
                // This is the record whose folder currently occupies the shared root path. It may
                // belong to another user, to this same user, or to nobody (null).
                var previousUserSyncInfo = context.SyncInfos.FirstOrDefault(i => i.PathToUserNdSyncRootFolder == this.ndSyncRootFolderPath);

                // A first-time user displaces any previous owner's folder and then gets a fresh
                // root folder plus a new record that points at the shared path.
                if (userSynchronizationInformation == null)
                {
                    this.AdjustPreviousUserRootFolder(previousUserSyncInfo);

                    this.CreateRootFolder();

                    context.SyncInfos.Add(new SyncInfo()
                    {
                        UserId = user.Id,
                        UserName = user.DisplayName,
                        ShowLowDiskSpaceNotification = true,
                        ShowWorkspaceSynchronizationWarningNotification = true,
                        PathToUserNdSyncRootFolder = this.ndSyncRootFolderPath,
                        IncludeEmailsInTheActivityCenter = true,
                    });
                }
                else if (userSynchronizationInformation.PathToUserNdSyncRootFolder != this.ndSyncRootFolderPath)
                {
                    // A known user whose folder lives elsewhere, typically after being moved aside
                    // when someone else signed in, first displaces the current owner.
                    this.AdjustPreviousUserRootFolder(previousUserSyncInfo);

                    // If the user's old folder no longer exists, a new one is created; otherwise
                    // it is renamed back into the shared path and relocked.
                    if (!this.pathHelper.DirectoryExists(userSynchronizationInformation.PathToUserNdSyncRootFolder))
                    {
                        this.CreateRootFolder();
                    }
                    else
                    {
                        this.RenameRootFolder(userSynchronizationInformation.PathToUserNdSyncRootFolder, this.ndSyncRootFolderPath);
                        this.directoryAccessManager.LockAllDirectories(this.ndSyncRootFolderPath);
                    }

                    // Both sub-branches end with the record pointing at the shared path. When the
                    // user already owns the path, neither branch runs and nothing changes.
                    userSynchronizationInformation.PathToUserNdSyncRootFolder = this.ndSyncRootFolderPath;
                }

                // A single save persists the current user's record together with any path change
                // made to the previous owner's record.
                context.SaveChanges();
            }

            this.CreateNdSyncFavoriteIcon();
        }

        /// <summary>
        /// Moves the shared root folder to a unique per-user sibling name, unlocks it, and records
        /// the new path on the previous owner's record. The caller saves that record. A null record
        /// means no one owns the path, and nothing happens.
        /// </summary>
        private void AdjustPreviousUserRootFolder(SyncInfo previousUserSyncInfo)
        {
            if (previousUserSyncInfo != null)
            {
                var previousUserRootFolderPath = this.GetUserRootFolderPath(previousUserSyncInfo);
                this.RenameRootFolder(this.ndSyncRootFolderPath, previousUserRootFolderPath);
                this.environmentHelper.UnlockAllDirectories(previousUserRootFolderPath);

                previousUserSyncInfo.PathToUserNdSyncRootFolder = previousUserRootFolderPath;
            }
        }

        /// <inheritdoc/>
        public void CheckNdSyncFolderContent()
        {
            // An empty or whitespace user id means no one is signed in, and the check is skipped
            // entirely.
            var currentUserId = this.userAdapter.GetCurrentUserId().Result;
            if (string.IsNullOrWhiteSpace(currentUserId))
                return;

            if (!this.pathHelper.DirectoryExists(this.ndSyncRootFolderPath))
                this.CreateRootFolder();

            var isReplicationInfoMissed = false;
            // A root with no subfolders is treated as having lost its content, so all of this
            // user's stored sync state is cleared to match.
            if (!this.environmentHelper.ContainsChildDirectories(this.ndSyncRootFolderPath))
            {
                using (var ndSyncStorage = this.unityContainer.Resolve<INdSyncStorage>())
                {
                    // This query is deferred. It is evaluated once by Any below and again when
                    // RemoveRange runs inside the action.
                    var currentUserSyncItems = ndSyncStorage.SyncItems
                        .Where(i => i.UserId == currentUserId);

                    // This is computed before the purge, because afterwards the rows are gone. It
                    // records whether synchronized non-container items were being tracked.
                    isReplicationInfoMissed = currentUserSyncItems.Any(i => !i.IsContainer && i.IsSynchronized);

                    this.containersToSynchronizeManager.RemoveAllContainers();

                    // The purge of items, containers and change commands is wrapped as an action
                    // and handed to the synchronization factory, rather than being run directly
                    // here.
                    var action = new SynchronizationActionModel().InitModel(
                        ndSyncStorage,
                        typeof(SyncItem),
                        () =>
                    {
                        ndSyncStorage.SyncItems.RemoveRange(currentUserSyncItems);

                        var currentUserNdContainers = ndSyncStorage.NdContainers.Where(i => i.UserId == currentUserId);
                        ndSyncStorage.NdContainers.RemoveRange(currentUserNdContainers);

                        var currentUserChangeCommands = ndSyncStorage.ChangeCommands.Where(c => c.UserId == currentUserId);
                        ndSyncStorage.ChangeCommands.RemoveRange(currentUserChangeCommands);

                        ndSyncStorage.SaveChanges();
                    });

                    this.synchronizationFactory.CreateSynchronizationAction(action).RunAction();
                }

                // The replica is registered again only when synchronized files had existed, as
                // captured before the purge.
                if (isReplicationInfoMissed)
                    this.ndSyncReplicaManager.RegisterReplica();
            }

            // The folder is locked only when it is not already locked, so repeated calls do not
            // lock it twice.
            if (!this.directoryAccessManager.IsFolderLockedByNdSync(this.ndSyncRootFolderPath))
                this.directoryAccessManager.LockAllDirectories(this.ndSyncRootFolderPath);
        }

        /// <summary>
        /// Retries the rename until it succeeds. Each IOException shows an OK/Cancel warning: OK
        /// retries, and any other answer rethrows the original exception to the caller. Other
        /// exception types propagate at once, and the loop continues for as long as OK is chosen.
        /// </summary>
        private void RenameRootFolder(string oldRootFolderPath, string newRootFolderPath)
        {
            var renamed = false;
            while (!renamed)
            {
                try
                {
                    this.ndSyncFileSystemOperationHelper.RenameItem(oldRootFolderPath, newRootFolderPath, false, false);
                    renamed = true;
                }
                catch (IOException)
                {
                    var messageBoxResult = this.dialogFactory.ShowMessageBox(
                        string.Format(
                            Resources.RenameFailedMessageTextFormat,
                            Path.GetFileName(oldRootFolderPath),
                            Path.GetFileName(newRootFolderPath)),
                        Resources.RenameFailedMessageCaption,
                        MessageBoxButton.OKCancel,
                        MessageBoxImage.Warning);

                    if (messageBoxResult != MessageBoxResult.OK)
                        throw;
                }
            }
        }

        /// <summary>
        /// Builds a unique sibling path from the first letter of each name word. For example,
        /// UserName "Ann  B Cole" splits into "Ann", "B" and "Cole" (empty entries dropped), giving
        /// "ABC" and then "Root (ABC)". A blank UserName gives an empty abbreviation, and a null
        /// UserName throws.
        /// </summary>
        private string GetUserRootFolderPath(SyncInfo userSynchronizationInformation)
        {
            var userNameAbbreviation = string.Join(
                string.Empty,
                userSynchronizationInformation.UserName.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(namePart => namePart.First()));

            var defaultUserRootFolderName = string.Format(
                UserNdSyncRootFolderNameFormat,
                this.ndSyncRootFolderName,
                userNameAbbreviation);

            // The candidate name and the parent folder are passed to GetUniqueLocalName, and the
            // name it returns is used as the final folder name.
            var uniqueRootFolderName = this.ndSyncFileSystemOperationHelper.GetUniqueLocalName(
                this.parentFolderOfNdSyncRootFolder,
                defaultUserRootFolderName,
                false);

            return this.GetNewNdSyncRootFolderPath(uniqueRootFolderName);
        }

        private string GetNewNdSyncRootFolderPath(string newNdSyncRootFolderName)
        {
            return Path.Combine(this.parentFolderOfNdSyncRootFolder, newNdSyncRootFolderName);
        }

        /// <summary>
        /// Anything already at the root path is first renamed to a unique "(old)" sibling, so
        /// existing content never becomes the new user's folder. After that the root is created.
        /// </summary>
        private void CreateRootFolder()
        {
            if (this.pathHelper.DirectoryExists(this.ndSyncRootFolderPath))
            {
                var rootFolderNameForRenaming = string.Format(UserNdSyncRootFolderNameFormat, this.ndSyncRootFolderName, "old");
                var rootFolderPathForRenaming = this.GetNewNdSyncRootFolderPath(this.ndSyncFileSystemOperationHelper.GetUniqueLocalName(
                    this.parentFolderOfNdSyncRootFolder,
                    rootFolderNameForRenaming,
                    false));
                this.RenameRootFolder(this.ndSyncRootFolderPath, rootFolderPathForRenaming);
            }

            this.ndSyncFileSystemOperationHelper.CreateNdContainerFolderIfNotExists(this.ndSyncRootFolderPath);
        }

        /// <summary>
        /// On Windows 10 the root is pinned to Quick Access. Otherwise a shortcut is placed in the
        /// Links known folder, but only when the root's icon ini file exists. Any exception is
        /// logged and not rethrown, so a failure here never aborts AdjustRootFolders.
        /// </summary>
        private void CreateNdSyncFavoriteIcon()
        {
            try
            {
                if (this.environmentHelper.IsWindows10())
                {
                    this.environmentHelper.PinToQuickAccess(this.ndSyncRootFolderPath);
                }
                else if (this.pathHelper.FileExists(ContainerIconManager.GetIniFilePath(this.ndSyncRootFolderPath)))
                {
                    var pathPtr = IntPtr.Zero;

                    try
                    {
                        // A nonzero HRESULT aborts silently. The finally block still frees
                        // pathPtr, and CoTaskMemFree accepts IntPtr.Zero.
                        var getKnownFolderPath = NativeMethods.SHGetKnownFolderPath(NativeMethods.KnownFolder.Links, 0, IntPtr.Zero, out pathPtr);
                        if (getKnownFolderPath != 0)
                            return;

                        var pathToSharedLinksFolder = Marshal.PtrToStringUni(pathPtr);
                        if (string.IsNullOrWhiteSpace(pathToSharedLinksFolder))
                            return;

                        var ndSyncShortPathToNotification = Path.Combine(
                            pathToSharedLinksFolder,
                            this.pathHelper.GetFileOrShortcutName(this.ndSyncRootFolderName, true));

                        // An existing shortcut is left as it is and is not recreated.
                        if (!this.pathHelper.FileExists(ndSyncShortPathToNotification))
                            this.ndSyncFileSystemOperationHelper.CreateShortcut(
                                this.ndSyncRootFolderPath,
                                ndSyncShortPathToNotification,
                                false);
                    }
                    finally
                    {
                        NativeMethods.CoTaskMemFree(pathPtr);
                    }
                }
            }
            catch (Exception e)
            {
                this.exceptionLogger.Log(e, true, false);
            }
        }
    }
}
