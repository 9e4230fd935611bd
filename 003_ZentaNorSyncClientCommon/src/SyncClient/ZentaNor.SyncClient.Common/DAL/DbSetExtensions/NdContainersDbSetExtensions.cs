/*
 * Extension methods over the NdContainer set that find a user's containers by type, envelope id or
 * local path, and keep the stored paths of a container hierarchy consistent when a container is
 * renamed, moved or deleted. The hierarchy is read in two ways: through the ParentContainer and
 * ChildContainers navigation properties, and through ContainerNdPath prefixes, where every
 * descendant's nd path starts with its ancestor's nd path plus a directory separator. Lookups that
 * can eager-load relations pass through ExtendWithNavigationPropertiesIfNeeded before filtering.
 * Mutating methods only change tracked entities or mark them for removal; none of them calls
 * SaveChanges, so the caller's context must save afterwards. The string overload of
 * RenameContainer works out the new nd path, then calls MoveContainer by path, which finds the
 * entity and calls MoveContainer on it.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;

namespace ZentaNor.SyncClient.Common.DAL.DbSetExtensions
{
  public static class NdContainersDbSetExtensions
  {
    /// <summary>
    /// Returns an unexecuted query, so callers can add filters or Includes before it reaches the
    /// database.
    /// </summary>
    public static IQueryable<NdContainer> GetRepositories(
      this DbSet<NdContainer> ndContainersDbSet,
      string           userId) =>
      ndContainersDbSet.Where(c => c.UserId == userId && c.ContainerType == NdSyncContainerType.Repository);

    public static IQueryable<NdContainer> GetCabinets(
      this DbSet<NdContainer> ndContainersDbSet,
      string           userId) =>
      ndContainersDbSet.Where(c => c.UserId == userId && c.ContainerType == NdSyncContainerType.Cabinet);

    public static IQueryable<NdContainer> GetWorkspaces(
      this DbSet<NdContainer> ndContainersDbSet,
      string           userId) =>
      ndContainersDbSet.Where(c => c.UserId == userId && c.ContainerType == NdSyncContainerType.Workspace);

    /// <summary>
    /// Matches cabinets at any depth below the repository, not only direct children. Appending the
    /// separator keeps sibling names that share a prefix apart: for a repository "Repo", the prefix
    /// "Repo\" matches "Repo\Cab" but not "Repo2\Cab".
    /// </summary>
    public static IQueryable<NdContainer> GetRepositoryCabinets(
      this DbSet<NdContainer> ndContainersDbSet,
      NdContainer      repository)
    {
      string repositoryNdPathWithDirectorySeparator = repository.ContainerNdPath + Path.DirectorySeparatorChar;

      return ndContainersDbSet
        .GetCabinets(repository.UserId)
        .Where(cabinet => cabinet.ContainerNdPath.StartsWith(repositoryNdPathWithDirectorySeparator));
    }

    /// <summary>
    /// Selects every descendant of the container, at any depth, by nd-path prefix; the container
    /// itself is excluded because its own path lacks the trailing separator.
    /// </summary>
    public static IQueryable<NdContainer> GetChildContainers(
      this DbSet<NdContainer> ndContainersDbSet,
      NdContainer             container)
    {
      string containerNdPathWithSeparatorChar = container.ContainerNdPath + Path.DirectorySeparatorChar;

      return ndContainersDbSet.Where(c
        => c.UserId == container.UserId && c.ContainerNdPath.StartsWith(containerNdPathWithSeparatorChar));
    }

    /// <summary>
    /// Matches the local path while ignoring case, limited to one user; returns null when no
    /// container matches.
    /// </summary>
    public static NdContainer GetNdContainerByLocalPath(
      this IQueryable<NdContainer> ndContainersQuery,
      string                containerLocalPath,
      string                userId,
      bool                  includeParentContainerNavigationProperty = false,
      bool                  includeChildContainersNavigationProperty = false)
    {
      IQueryable<NdContainer> queryableNdContainers = ndContainersQuery.ExtendWithNavigationPropertiesIfNeeded(
        includeParentContainerNavigationProperty,
        includeChildContainersNavigationProperty);

      return queryableNdContainers.FirstOrDefault(c => c.UserId == userId
                                                       && c.ContainerLocalPath.Equals(
                                                            containerLocalPath,
                                                            StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Looks up the container by the sync item's envelope id and user.
    /// </summary>
    public static NdContainer GetNdContainerForSyncItem(
      this IQueryable<NdContainer> ndContainersQuery,
      SyncItem                     containerSyncItem,
      bool                         includeParentContainerNavigationProperty = false,
      bool                         includeChildContainersNavigationProperty = false)
    {
      return ndContainersQuery.GetNdContainerByEnvelopeId(containerSyncItem.EnvelopeId,
                                                          containerSyncItem.UserId,
                                                          includeParentContainerNavigationProperty,
                                                          includeChildContainersNavigationProperty);
    }

    /// <summary>
    /// Uses the command's ItemId as the envelope id to look up.
    /// </summary>
    public static NdContainer GetTargetNdContainer(
      this IQueryable<NdContainer> ndContainersQuery,
      ChangeCommand                containerChangeCommand,
      bool                         includeParentContainerNavigationProperty = false,
      bool                         includeChildContainersNavigationProperty = false)
    {
      return ndContainersQuery.GetNdContainerByEnvelopeId(containerChangeCommand.ItemId,
                                                          containerChangeCommand.UserId,
                                                          includeParentContainerNavigationProperty,
                                                          includeChildContainersNavigationProperty);
    }

    /// <summary>
    /// Does the same lookup as GetNdContainerByEnvelopeId, using the push action's item envelope id
    /// and user.
    /// </summary>
    public static NdContainer GetTargetNdContainer(this IQueryable<NdContainer> ndContainersQuery,
                                                   PushActionInfo               pushActionInfo,
                                                   bool includeParentContainerNavigationProperty = false,
                                                   bool includeChildContainersNavigationProperty = false)
    {
      IQueryable<NdContainer> queryableNdContainers = ndContainersQuery.ExtendWithNavigationPropertiesIfNeeded(
        includeParentContainerNavigationProperty,
        includeChildContainersNavigationProperty);

      return queryableNdContainers.FirstOrDefault(container
                                                    => container.EnvelopeId == pushActionInfo.ItemEnvelopeId
                                                       && container.UserId == pushActionInfo.UserId);
    }

    /// <summary>
    /// Finds the parent by the push action's ParentContainerEnvelopeId; no navigation properties
    /// are eager-loaded here.
    /// </summary>
    public static NdContainer GetTargetParentNdContainer(
      this IQueryable<NdContainer> ndContainersQuery,
      PushActionInfo               pushActionInfo)
    {
      return ndContainersQuery.FirstOrDefault(container
        => container.EnvelopeId == pushActionInfo.ParentContainerEnvelopeId
           && container.UserId == pushActionInfo.UserId);
    }

    public static NdContainer GetNdContainerByEnvelopeId(
      this IQueryable<NdContainer> ndContainersQuery,
      string                envelopeId,
      string                userId,
      bool                  includeParentContainerNavigationProperty = false,
      bool                  includeChildContainersNavigationProperty = false)
    {
      IQueryable<NdContainer> queryableNdContainers = ndContainersQuery.ExtendWithNavigationPropertiesIfNeeded(
        includeParentContainerNavigationProperty,
        includeChildContainersNavigationProperty);

      return queryableNdContainers.FirstOrDefault(container => container.EnvelopeId == envelopeId
                                                               && container.UserId == userId);
    }

    /// <summary>
    /// Either Include, both, or neither may be applied; with both flags false the query is returned
    /// unchanged.
    /// </summary>
    private static IQueryable<NdContainer> ExtendWithNavigationPropertiesIfNeeded(
      this IQueryable<NdContainer>   ndContainersQuery,
      bool includeParentContainerNavigationProperty,
      bool includeChildContainersNavigationProperty)
    {
      if (includeParentContainerNavigationProperty)
      {
        ndContainersQuery = ndContainersQuery.Include(ndContainer => ndContainer.ParentContainer);
      }

      if (includeChildContainersNavigationProperty)
      {
        ndContainersQuery = ndContainersQuery.Include(ndContainer => ndContainer.ChildContainers);
      }

      return ndContainersQuery;
    }

    /// <summary>
    /// Recomputes each descendant's paths from its ParentContainer's current paths. This needs
    /// parents handled before their children, which the level-by-level order of
    /// GetAllChildNdContainers gives: after a root becomes "B", child "C" becomes "B\C", and
    /// grandchild "D" then reads the updated "B\C" and becomes "B\C\D".
    /// </summary>
    public static void UpdateChildNdContainersPaths(
      this DbSet<NdContainer> ndContainersDbSet,
      NdContainer             changedNdContainer)
    {
      IEnumerable<NdContainer> childNdContainers = ndContainersDbSet.GetAllChildNdContainers(changedNdContainer);

      foreach (NdContainer childNdContainer in childNdContainers)
      {
        childNdContainer.ContainerLocalPath =
          Path.Combine(childNdContainer.ParentContainer.ContainerLocalPath, childNdContainer.LocalName);

        childNdContainer.ContainerNdPath =
          Path.Combine(childNdContainer.ParentContainer.ContainerNdPath, childNdContainer.NdName);
      }
    }

    /// <summary>
    /// Walks the ChildContainers navigation property one level at a time, so the result lists all
    /// depth-one children first, then depth two, and so on. The starting container is not included,
    /// and the walk sees only children that are loaded into these collections.
    /// </summary>
    public static IEnumerable<NdContainer> GetAllChildNdContainers(this DbSet<NdContainer> ndContainersDbSet,
                                                                   NdContainer ndContainer)
    {
      var result                         = new List<NdContainer>();
      IList<NdContainer> currentChildren = ndContainer.ChildContainers;

      // The loop ends on the first level with no children; a container with no children gives an
      // empty result.
      while (currentChildren.Any())
      {
        result.AddRange(currentChildren);
        currentChildren = currentChildren
                          .SelectMany(childNdContainer => childNdContainer.ChildContainers)
                          .ToList();
      }

      return result;
    }

    /// <summary>
    /// Returns the container, its ancestors from nearest to root, and all its descendants; Union
    /// drops any entity found on both sides.
    /// </summary>
    public static IEnumerable<NdContainer> GetNdContainerTree(this DbSet<NdContainer> ndContainersDbSet,
                                                              NdContainer ndContainer)
    {
      IEnumerable<NdContainer> allChildNdContainers = ndContainersDbSet.GetAllChildNdContainers(ndContainer);

      var parentNdContainers = new List<NdContainer>();

      // Walks ParentContainer until it is null, so the starting container is the first item and
      // the root is the last ancestor.
      while (ndContainer != null)
      {
        parentNdContainers.Add(ndContainer);
        ndContainer = ndContainer.ParentContainer;
      }

      return parentNdContainers.Union(allChildNdContainers);
    }

    public static IEnumerable<NdContainer> GetNdContainerTree(
      this DbSet<NdContainer> ndContainersDbSet,
      string           containerId,
      string           userId)
    {
      // The key values are passed to Find in the order userId, then container id.
      var rootNdContainer = ndContainersDbSet.Find(userId, containerId);

      if (rootNdContainer == null)
      {
        return Enumerable.Empty<NdContainer>();
      }

      return ndContainersDbSet.GetNdContainerTree(rootNdContainer);
    }

    /// <summary>
    /// Renames a container and rebases its descendants' paths. The old paths are captured before
    /// any change because the child update below cuts the old prefix off by its length.
    /// </summary>
    public static void RenameContainer(
      this DbSet<NdContainer> ndContainersDbSet,
      NdContainer      renamedNdContainer,
      string           newLocalName,
      string           newNdName)
    {
      string containerOldContainerPath      = renamedNdContainer.ContainerLocalPath;
      string ndContainerOldNdPath           = renamedNdContainer.ContainerNdPath;
      string ndContainerOldNdPathWithSeparatorChar = ndContainerOldNdPath + Path.DirectorySeparatorChar;

      renamedNdContainer.NdName = newNdName;
      // GetDirectoryName drops only the last segment, so the container stays under the same parent
      // with a new final name.
      renamedNdContainer.ContainerNdPath =
        Path.Combine(Path.GetDirectoryName(ndContainerOldNdPath), newNdName);

      renamedNdContainer.LocalName = newLocalName;
      // For a repository with a skipped folder the local path is left alone, so the local prefix
      // written to children below is the same as before and their local paths are unchanged.
      if (!renamedNdContainer.IsRepositoryWithSkippedFolder)
      {
        renamedNdContainer.ContainerLocalPath =
          Path.Combine(Path.GetDirectoryName(containerOldContainerPath), newLocalName);

      }

      // This query runs against stored data when it is enumerated, so it still finds children by
      // the old nd prefix.
      IQueryable<NdContainer> childNdContainers = ndContainersDbSet
                                                 .Where(container => container.UserId == renamedNdContainer.UserId
                                                                     && container.ContainerNdPath.StartsWith(
                                                                          ndContainerOldNdPathWithSeparatorChar));

      foreach (NdContainer childNdContainer in childNdContainers)
      {
        // Assumes each child's local path begins with the container's old local path; the new
        // prefix replaces that many leading characters.
        childNdContainer.ContainerLocalPath = renamedNdContainer.ContainerLocalPath +
                                              childNdContainer.ContainerLocalPath
                                                              .Substring(containerOldContainerPath.Length);

        // Example: old nd path "R\Old", new "R\New"; child "R\Old\X" keeps "\X" after the first
        // five characters and becomes "R\New\X".
        childNdContainer.ContainerNdPath = renamedNdContainer.ContainerNdPath +
                                           childNdContainer.ContainerNdPath.Substring(ndContainerOldNdPath.Length);
      }
    }

    /// <summary>
    /// Renames a folder given by local paths. The new nd path is built under the nd path of the
    /// container found at the new parent's local path. If no such container exists, it falls back
    /// to the local path or its directory.
    /// </summary>
    public static void RenameContainer(
      this DbSet<NdContainer> ndContainersDbSet,
      string                     oldFolderPath,
      string                     newFolderPath,
      string                     newFolderName,
      string                     userId,
      bool                       itemHasTooLongName = false,
      string                     itemsTooLongName   = "")
    {
      string                 folderNewParentLocalPath = Path.GetDirectoryName(newFolderPath);
      NdContainer folderNewParentNdContainer =
        ndContainersDbSet.GetNdContainerByLocalPath(folderNewParentLocalPath, userId);

      string folderNewPath;
      // With a too-long name, the substitute name is used for the nd path and the nd name, while
      // the local path passed on stays newFolderPath. Example: newFolderPath "A\B\Long", parent nd
      // path "N\A\B", substitute "Short" gives "N\A\B\Short".
      if (itemHasTooLongName)
      {
        folderNewPath = folderNewParentNdContainer == null
                          ? Path.Combine(Path.GetDirectoryName(newFolderPath) ?? string.Empty, itemsTooLongName)
                          : Path.Combine(folderNewParentNdContainer.ContainerNdPath, itemsTooLongName);

        newFolderName = itemsTooLongName;
      }
      else
      {
        folderNewPath = folderNewParentNdContainer == null
                          ? newFolderPath
                          : Path.Combine(folderNewParentNdContainer.ContainerNdPath, newFolderName);
      }

      ndContainersDbSet.MoveContainer(oldFolderPath,
                                      newFolderPath,
                                      folderNewPath,
                                      newFolderName,
                                      userId,
                                      itemHasTooLongName);
    }

    /// <summary>
    /// Looks up the container by its old local path and does nothing if none is found for the user.
    /// </summary>
    public static void MoveContainer(
      this DbSet<NdContainer> ndContainersDbSet,
      string           folderOldRelativePath,
      string           folderNewRelativePath,
      string           containerNewNdPath,
      string           ndName,
      string           userId,
      bool             itemHasTooLongName = false)
    {
      NdContainer folderToMove = ndContainersDbSet.GetNdContainerByLocalPath(folderOldRelativePath, userId);

      if (folderToMove == null)
      {
        return;
      }

      ndContainersDbSet.MoveContainer(folderToMove, folderNewRelativePath, containerNewNdPath, ndName, itemHasTooLongName);

    }

    /// <summary>
    /// Moves a container to new local and nd paths and rebases every descendant found by the old nd
    /// prefix. The old paths are read first because the child update cuts off old-prefix lengths.
    /// </summary>
    public static void MoveContainer(this DbSet<NdContainer> ndContainersDbSet,
                                     NdContainer             container,
                                     string           folderNewRelativePath,
                                     string           containerNewNdPath,
                                     string           ndName,
                                     bool             itemHasTooLongName = false)
    {
      string oldContainerPath = container.ContainerLocalPath;
      string oldContainerNdPath =  container.ContainerNdPath;

      string oldContainerNdPathWithDirectorySeparator = oldContainerNdPath + Path.DirectorySeparatorChar;

      // The local name is the last segment of the new local path; the nd name is taken as passed,
      // since it can differ, for example when a too-long name was replaced.
      container.LocalName             = Path.GetFileName(folderNewRelativePath);
      container.ContainerLocalPath    = folderNewRelativePath;
      container.NdName                = ndName;
      container.ContainerNdPath       = containerNewNdPath;
      container.ItemHasTooLongName    = itemHasTooLongName;

      IQueryable<NdContainer> childNdContainers = ndContainersDbSet
                                                 .Where(c => c.UserId == container.UserId
                                                             && c.ContainerNdPath.StartsWith(
                                                                  oldContainerNdPathWithDirectorySeparator));

      foreach (NdContainer childNdContainer in childNdContainers)
      {
        // Example: old local "A\F", new "B\F"; child "A\F\G" keeps "\G" after the first three
        // characters and becomes "B\F\G". The nd path is rebased the same way.
        childNdContainer.ContainerLocalPath = folderNewRelativePath +
                                              childNdContainer.ContainerLocalPath.Substring(oldContainerPath.Length);

        childNdContainer.ContainerNdPath =
          containerNewNdPath + childNdContainer.ContainerNdPath.Substring(oldContainerNdPath.Length);
      }
    }

    /// <summary>
    /// Marks the container and all its descendants for deletion; if the key is not found, nothing
    /// is removed.
    /// </summary>
    public static void DeleteContainerWithChildrenContainers(this DbSet<NdContainer> ndContainersDbSet,
                                                             string                  containerEnvelopeId,
                                                             string                  userId)
    {
      NdContainer containerToDelete = ndContainersDbSet.Find(userId, containerEnvelopeId);

      if (containerToDelete == null)
      {
        return;
      }

      ndContainersDbSet.Remove(containerToDelete);

      // Descendants are matched by the stored nd path, not by navigation properties, so nested
      // children are found without loading them.
      string parentContainerPath = containerToDelete.ContainerNdPath;

      string parentContainerPathWithDirectorySeparator = parentContainerPath + Path.DirectorySeparatorChar;
      IQueryable<NdContainer> childContainers = ndContainersDbSet
                                                .Where(c => c.UserId == userId
                                                            && c.ContainerNdPath.StartsWith(
                                                                 parentContainerPathWithDirectorySeparator));

      ndContainersDbSet.RemoveRange(childContainers);
    }

    /// <summary>
    /// Removes the container only when its ChildContainers collection is empty; this depends on
    /// that collection being loaded.
    /// </summary>
    public static void DeleteNdContainerIfItHasNoChildContainers(
      this DbSet<NdContainer> ndContainersDbSet,
      NdContainer             ndContainerToDelete)
    {
      if (ndContainerToDelete.ChildContainers.Any())
      {
        return;
      }

      ndContainersDbSet.Remove(ndContainerToDelete);
    }

    /// <summary>
    /// Returns the text before the last separator, e.g. "R\A\B" gives "R\A"; the path must contain
    /// at least one separator.
    /// </summary>
    private static string GetNdContainerParentContainerNdPath(string containerNdPath)
    {
      int lastIndexOfSeparatorChar = containerNdPath.LastIndexOf(Path.DirectorySeparatorChar);
      return containerNdPath.Substring(0, lastIndexOfSeparatorChar);
    }

    /// <summary>
    /// Collects the containers above a relative path, nearest first, starting with the container at
    /// its directory. The container with no ParentContainer is never added, so the top-level
    /// container is left out. For "A\B\C\file" the walk adds "A\B\C" and "A\B", then stops at "A"
    /// when "A" has no parent.
    /// </summary>
    public static IEnumerable<NdContainer> GetAllParentNdContainers(
      this DbSet<NdContainer> ndContainersDbSet,
      string                  relativePath,
      string                  userId)
    {
      List<NdContainer> result = new List<NdContainer>();

      string parentContainerPath = Path.GetDirectoryName(relativePath);

      NdContainer parentContainer =
        ndContainersDbSet.GetNdContainerByLocalPath(parentContainerPath, userId);

      // parentContainerPath does not change inside the loop, so only the first pass depends on its
      // check; after that, the parent links decide when the walk stops.
      while (!string.IsNullOrEmpty(parentContainerPath) && parentContainer != null && parentContainer.ParentContainer != null)
      {
        result.Add(parentContainer);
        parentContainer = parentContainer.ParentContainer;
      }

      return result;
    }
  }
}
