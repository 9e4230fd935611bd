/*
 * Represents a non-container item in the long-path list. It splits the item name into a base name
 * and an extension, and it finds the local path of the parent container so that renaming limits
 * can be checked. Initialize resolves the parent's relative path from the item, or otherwise from
 * sync storage, and expands it to a full path through pathHelper before calling base.Initialize.
 * IsRenamingEnabled and CountExcessiveCharactersInFullPathAfterRenaming both read
 * parentContainerFullPath, so they give meaningful results only after Initialize has run.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using System.Linq;
using System.IO;

namespace ZentaNor.SyncClient.ViewModels
{
  public class DocumentLongPathItemViewModel : LongPathItemViewModel
  {
    private readonly IPathHelper pathHelper;
    private string parentContainerRelativePath;
    private string parentContainerFullPath;

    public override string ParentContainerRelativeLocalPath => parentContainerRelativePath;

    public override bool IsContainer => false;

    /// <summary>
    /// Renaming is allowed only while the parent's full path on its own is shorter than
    /// GetPathMaxLength(false). An empty parent path has length 0 and passes for any positive
    /// limit.
    /// </summary>
    public override bool IsRenamingEnabled => parentContainerFullPath.Length < LongPathHelper.GetPathMaxLength(false);

    public DocumentLongPathItemViewModel(INdSyncClient ndSyncClient, INdSyncStorageProvider ndSyncStorageProvider, IPathHelper pathHelper, IDialogFactory dialogFactory) : base(ndSyncClient, ndSyncStorageProvider, dialogFactory)
    {
      this.pathHelper = pathHelper;
    }

    public override void Initialize(LongPathItem longPathItem)
    {
      Name = Path.GetFileNameWithoutExtension(longPathItem.Name);
      Extension = Path.GetExtension(longPathItem.Name);
      // Tries three sources in order: the item's own path, a storage lookup, and finally an empty
      // string. An empty result leaves the full path empty as well.
      parentContainerRelativePath = longPathItem.ParentContainerRelativePath ?? GetParentContainerRelativePath(longPathItem) ?? string.Empty;
      parentContainerFullPath = string.IsNullOrWhiteSpace(parentContainerRelativePath) ? string.Empty : pathHelper.GetFileSystemFullPath(parentContainerRelativePath);

      base.Initialize(longPathItem);
    }

    private string GetParentContainerRelativePath(LongPathItem longPathItem)
    {
      using var ndSyncStorage = NdSyncStorageProvider.GetNdSyncStorage();

      // For a move pull, the parent is the destination of the move.
      if (IsMovePullAction(longPathItem))
      {
        return GetMoveDestinationContainerRelativePath(longPathItem, ndSyncStorage);
      }

      // Sorted by LocalPath length, longest first, so First below returns the longest LocalPath
      // among the items whose parent envelope matches.
      var docsWithSameEnvelopeId = ndSyncStorage.SyncItems.GetSynchronizedItemsByEnvelopeId(longPathItem.EnvelopeId, longPathItem.UserId)
        .OrderByDescending(i => i.LocalPath.Length)
        .ToList();

      if (docsWithSameEnvelopeId.Any(docSyncItem => docSyncItem.ParentContainerEnvelopeId == longPathItem.ParentContainerEnvelopeId))
      {
        return docsWithSameEnvelopeId.First(docSyncItem => docSyncItem.ParentContainerEnvelopeId == longPathItem.ParentContainerEnvelopeId).LocalPath;
      }
      
      // Otherwise uses the RelativePath of the synchronized container with the parent's
      // EnvelopeId. The result is null if there is no such container or the list is null, and
      // Initialize then falls back to empty.
      return ndSyncStorage.SyncItems.GetSynchronizedContainers(longPathItem.UserId)
        ?.FirstOrDefault(containerSyncItem => containerSyncItem.EnvelopeId == longPathItem.ParentContainerEnvelopeId)?.RelativePath;
    }

    public override int CountExcessiveCharactersInFullPathAfterRenaming()
    {
      // The +1 makes a path exactly at the limit count as one character too long. Example: with a
      // 200-character parent path, a 49-character FullName and a limit of 250, Path.Combine gives
      // 250 characters, so the result is 250 - 250 + 1 = 1. A result of 0 or less means the name
      // fits.
      return Path.Combine(parentContainerFullPath, FullName).Length - LongPathHelper.GetPathMaxLength(true) + 1;
    }
  }
}
