/*
 * Renames a document file on disk, fitting the name to path limits and validity rules first, then
 * hands off to RenameDocumentOnWebPushActionStrategy. Initialize computes the local name and
 * renames the file through RenameFile. It returns the web strategy, or, when the file is missing
 * or the rename fails, shows an error balloon and returns an EmptyPushActionStrategy. Shortcut
 * documents are checked without their last extension; at the end they get the web name's extension
 * plus .lnk put back.
 */
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.WebPushActionStrategies;
using ZentaNor.SyncClient.Common.Properties;
using System;
using System.IO;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.PushActionStrategies.RenameItem
{
  public class RenameDocumentPushActionStrategy
  {
    private readonly IUnityContainer unityContainer;
    private readonly INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper;
    private readonly IPathHelper pathHelper;
    private readonly INotificationProvider notificationProvider;
    private readonly IExceptionLogger exceptionLogger;

    public RenameDocumentPushActionStrategy(IUnityContainer unityContainer, INdSyncFileSystemOperationHelper ndSyncFileSystemOperationHelper, IPathHelper pathHelper, INotificationProvider notificationProvider, IExceptionLogger exceptionLogger)
    {
      this.unityContainer = unityContainer;
      this.ndSyncFileSystemOperationHelper = ndSyncFileSystemOperationHelper;
      this.pathHelper = pathHelper;
      this.notificationProvider = notificationProvider;
      this.exceptionLogger = exceptionLogger;
    }

    public IPushActionStrategy Initialize(SyncItem documentSyncItem, string newFileName, string fileOldRelativePath, INdSyncStorage ndSyncStorage, bool renamePermanently = false)
    {
      var isNameTruncated = false;
      var initialName = string.Empty;

      // For a shortcut the last extension is dropped, so Plan.docx.lnk becomes Plan.docx before
      // the length checks.
      if (documentSyncItem.IsShortcut)
        newFileName = Path.GetFileNameWithoutExtension(newFileName);

      var fileOldFullPath = pathHelper.GetFileSystemFullPath(fileOldRelativePath);

      if (!File.Exists(fileOldFullPath))
      {
        notificationProvider.ShowErrorBalloonMessageForItem(newFileName,
          string.Format(Resources.RenamedFileDoesNotExistMessage), false);
        return new EmptyPushActionStrategy(PushActionSkipReason.ItemCanNotBeRenamedPermanently);
      }

      string fileInitialLocalName, validFileName;

      // If the name alone is too long, it is shortened with the item identifier and mapped to a
      // file-system name in the file's directory. initialName keeps the user's version.
      if (pathHelper.CheckIfItemPathIsTooLongWithSupportedLongPaths(newFileName, true))
      {
        initialName = newFileName;
        string truncatedName = pathHelper.GetTruncatedName(newFileName, documentSyncItem.Identifier, true);
        newFileName = pathHelper.GetFileSystemName(truncatedName, Path.GetDirectoryName(fileOldFullPath));
        isNameTruncated = true;
      }
      else
      {
        string newFilePath =
          pathHelper.CombinePathAndName(
            pathHelper.GetFileSystemFullPath(
              Path.GetDirectoryName(fileOldRelativePath)),  newFileName);
        // If only the full path is too long, the name is cut to the allowed length and the old
        // file's extension is added. For example, an allowed length of 8 turns BudgetSummary.xlsx
        // into BudgetSu.xlsx when the old file ends in .xlsx.
        if (pathHelper.CheckIfItemPathIsTooLong(newFilePath, true))
        {
          initialName = newFileName;
          int lengthOfCharsAllowedForName = pathHelper.GetLengthOfCharactersAllowedForFileName(newFilePath, true, documentSyncItem.IsShortcut);
          newFileName = newFileName.Substring(0, lengthOfCharsAllowedForName);
          newFileName += Path.GetExtension(fileOldRelativePath);
          isNameTruncated = true;
        }
      }

      // Only the base name is validated. When it changes, the local name is rebuilt from the
      // validated name and the old file's extension, while newFileName keeps the unvalidated form
      // for the web.
      fileInitialLocalName = newFileName;
      validFileName = LongPathHelper.GetValidItemName(Path.GetFileNameWithoutExtension(newFileName), true);
      if (Path.GetFileNameWithoutExtension(newFileName) != validFileName)
        fileInitialLocalName = validFileName + Path.GetExtension(fileOldRelativePath);
             
      // A shortcut renamed to Plan, whose web name ends in .docx, ends up as Plan.docx.lnk in both
      // names.
      if (documentSyncItem.IsShortcut)
      {
        fileInitialLocalName = Path.GetFileNameWithoutExtension(fileInitialLocalName) + Path.GetExtension(documentSyncItem.NdName) + ".lnk";
        newFileName = Path.GetFileNameWithoutExtension(newFileName) + Path.GetExtension(documentSyncItem.NdName) + ".lnk";
      }

      if (string.IsNullOrEmpty(RenameFile(fileOldFullPath, fileInitialLocalName, documentSyncItem)))
      {
        notificationProvider.ShowErrorBalloonMessageForItem(newFileName,
          string.Format(Resources.RenamedFileUsedMessage), false);
        return new EmptyPushActionStrategy(PushActionSkipReason.ItemCanNotBeRenamedPermanently);
      }

      return unityContainer.Resolve<RenameDocumentOnWebPushActionStrategy>()
        .Initialize(documentSyncItem, Path.GetFileName(newFileName), ndSyncStorage, fileInitialLocalName, isNameTruncated, Path.GetFileName(initialName), renamePermanently);
    }

    /// <summary>
    /// Returns the current path when the name already matches. Otherwise it builds a unique path in
    /// the same directory, and switches to an iterated path if that name is too long. A failed
    /// rename is logged and yields an empty string.
    /// </summary>
    private string RenameFile(string documentFileFullPath, string fileInitialLocalName, SyncItem documentSyncItem)
    {
      if (Path.GetFileName(documentFileFullPath) == fileInitialLocalName) return documentFileFullPath;
      string containerLocalPath = Path.GetDirectoryName(documentFileFullPath);
      var uniqueNewDocumentPathInNdContainerDirectory = ndSyncFileSystemOperationHelper.GetUniqueFullPathToFile(containerLocalPath, fileInitialLocalName);
      if (pathHelper.CheckIfItemPathIsTooLongWithSupportedLongPaths(Path.GetFileName(uniqueNewDocumentPathInNdContainerDirectory), true))
        uniqueNewDocumentPathInNdContainerDirectory = pathHelper.GetFullPathWithIterator(uniqueNewDocumentPathInNdContainerDirectory, documentSyncItem);
      try
      {
        ndSyncFileSystemOperationHelper.RenameItem(documentFileFullPath, uniqueNewDocumentPathInNdContainerDirectory, true, true);
      }
      catch (Exception e)
      {
        exceptionLogger.Log(e);
        return string.Empty;
      }
      return uniqueNewDocumentPathInNdContainerDirectory;
    }
  }
}
