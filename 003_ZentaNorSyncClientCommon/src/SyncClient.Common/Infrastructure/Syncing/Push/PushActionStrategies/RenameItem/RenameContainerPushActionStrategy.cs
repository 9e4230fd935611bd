/*
 * Renames a container folder on disk to a new name, fitting the name to path limits first, then
 * hands off to RenameContainerOnWebPushActionStrategy for the web side. Initialize does all the
 * local work and returns the next strategy. If the folder is missing or the rename fails, it shows
 * an error balloon and returns an EmptyPushActionStrategy instead. RenameContainerFolder does the
 * disk rename inside a scope that unlocks the container's directories, and relocks the new folder
 * when the container requires it.
 */
using System.IO;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Properties;
using Microsoft.Practices.Unity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.RenameItem
{
  public class RenameContainerPushActionStrategy
  {
    private readonly IUnityContainer unityContainer;
    private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
    private readonly IPathHelper pathHelper;
    private readonly INotificationProvider notificationProvider;
    private readonly IExceptionLogger exceptionLogger;
    private readonly IDirectoryAccessManager directoryAccessManager;

    public RenameContainerPushActionStrategy(
      IUnityContainer unityContainer,
      INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper,
      IPathHelper pathHelper,
      INotificationProvider notificationProvider,
      IExceptionLogger exceptionLogger,
      IDirectoryAccessManager directoryAccessManager)
    {
      this.unityContainer = unityContainer;
      this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
      this.pathHelper = pathHelper;
      this.notificationProvider = notificationProvider;
      this.exceptionLogger = exceptionLogger;
      this.directoryAccessManager = directoryAccessManager;
    }

    public IPushActionStrategy Initialize(SyncItem containerSyncItem, string newContainerName,
      string containerOldRelativePath, INdSyncStorage ndSyncStorage, NdContainer folderNdContainerInfo, bool renamePermanently = false)
    {
      var isNameTruncated = false;
      var initialName = string.Empty;
      var containerFolderNewFullPath = string.Empty;
      string containerOldFullPath = pathHelper.GetFileSystemFullPath(containerOldRelativePath);
      string parentDirectory = Path.GetDirectoryName(containerOldFullPath);

      // The old folder must still exist on disk. Otherwise nothing is renamed and the skip
      // strategy is returned.
      if (!Directory.Exists(containerOldFullPath))
      {
        notificationProvider.ShowErrorBalloonMessageForItem(newContainerName,
          string.Format(Resources.RenamedContainerDoesNotExistMessage), false);
        return new EmptyPushActionStrategy(PushActionSkipReason.ItemCanNotBeRenamedPermanently);
      }

      containerFolderNewFullPath = pathHelper.CombinePathAndName(parentDirectory, newContainerName);
      // First case: the name by itself is too long. It is shortened with the item identifier and
      // mapped to a file-system name in the parent directory. If another folder already sits at
      // the resulting path, it gets an iterated name instead. initialName keeps the name the user
      // typed, for the web step.
      if (pathHelper.CheckIfItemPathIsTooLongWithSupportedLongPaths(newContainerName, false))
      {
        initialName = newContainerName;
        string truncatedName = pathHelper.GetTruncatedName(newContainerName, containerSyncItem.Identifier, false);
        newContainerName = pathHelper.GetFileSystemName(truncatedName, parentDirectory);
        isNameTruncated = true;
        containerFolderNewFullPath = pathHelper.CombinePathAndName(parentDirectory, newContainerName);
        if (pathHelper.DirectoryExists(containerFolderNewFullPath) && containerOldFullPath != containerFolderNewFullPath)
        {
          newContainerName = pathHelper.GetFullPathWithIterator(containerFolderNewFullPath, folderNdContainerInfo);
          containerFolderNewFullPath = pathHelper.CombinePathAndName(parentDirectory, newContainerName);
        }
      }
      else
      {
        // Second case: the name fits, but the full path under the old parent does not, so the name
        // is cut to the allowed length. For example, an allowed length of 10 turns
        // QuarterlyReportsArchive into QuarterlyR.
        string newContainerPath =
          pathHelper.CombinePathAndName(
            pathHelper.GetFileSystemFullPath(
              Path.GetDirectoryName(containerOldRelativePath)), newContainerName);
        if (pathHelper.CheckIfItemPathIsTooLong(newContainerPath, false))
        {
          initialName = newContainerName;
          int lengthOfCharsAllowedForName = pathHelper.GetLengthOfCharactersAllowedForFileName(newContainerPath, false);
          newContainerName = newContainerName.Substring(0, lengthOfCharsAllowedForName);
          isNameTruncated = true;
          containerFolderNewFullPath = pathHelper.CombinePathAndName(parentDirectory, newContainerName);
        }
      }

      // The final folder name is passed through LongPathHelper.GetValidItemName, and the validated
      // name is used when it differs from the computed one.
      var newContainerFolderName = Path.GetFileName(containerFolderNewFullPath);
      string validNewContainerFolderName = LongPathHelper.GetValidItemName(Path.GetFileName(containerFolderNewFullPath), false);
      if (Path.GetFileName(containerFolderNewFullPath) != validNewContainerFolderName)
        newContainerFolderName = pathHelper.CombinePathAndName(parentDirectory, validNewContainerFolderName);
      
      if (!RenameContainerFolder(
        pathHelper.CombinePathAndName(parentDirectory, newContainerFolderName), folderNdContainerInfo, containerOldFullPath))
      {
        notificationProvider.ShowErrorBalloonMessageForItem(newContainerName,
          string.Format(Resources.RenamedFileUsedMessage), false);
        return new EmptyPushActionStrategy(PushActionSkipReason.ItemCanNotBeRenamedPermanently);
      }

      // The web strategy receives newContainerName rather than the validated folder name, along
      // with the truncation flag and the name the user typed.
      return unityContainer.Resolve<RenameContainerOnWebPushActionStrategy>()
        .Initialize(containerSyncItem, newContainerName, ndSyncStorage, isNameTruncated, initialName, renamePermanently);
    }

    /// <summary>
    /// Returns true when the target equals the old path, since there is nothing to move. Any
    /// exception is logged and turned into false, which makes Initialize show the error and skip.
    /// </summary>
    private bool RenameContainerFolder(string containerFolderNewFullPath, NdContainer folderNdContainerInfo, string oldContainerFileFullPath)
    {
      if (containerFolderNewFullPath == oldContainerFileFullPath)
        return true;

      try
      {
        using (directoryAccessManager.UnlockDirectories(folderNdContainerInfo))
        {
          // The source is the container's own stored local path, not the old-path argument. The
          // relock happens before the unlock scope is disposed.
          string containerLocalFullPath = pathHelper.GetFileSystemFullPath(folderNdContainerInfo.ContainerLocalPath);
          ndSyncFileSystemOperationHelper.RenameItem(containerLocalFullPath, containerFolderNewFullPath, false, true);
          if (folderNdContainerInfo.ShouldContainerFolderBeLocked)
            directoryAccessManager.LockDirectory(containerFolderNewFullPath, folderNdContainerInfo.ContainerType);
          return true;
        }
      }
      catch (System.Exception e)
      {
        exceptionLogger.Log(e);
        return false;
      }
    }
  }
}
