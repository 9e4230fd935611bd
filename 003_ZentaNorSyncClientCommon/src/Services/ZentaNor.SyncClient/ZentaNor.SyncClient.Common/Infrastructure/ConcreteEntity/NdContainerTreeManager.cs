/*
 * Compares the container trees returned by the remote sync service with the current user's
 * container records in local storage, and builds a list of change commands from the differences.
 * The command kinds are CONTAINER, RENAME, MOVE, UNSYNCED and RELINK, plus the server statuses
 * DELETE, UNLINKED and PURGE. Both public entry points open a storage instance, fetch trees over
 * REST and flatten each tree into items that carry a parent envelope id and a synchronized flag.
 * They then run a fixed sequence of Populate passes that append to one shared command list and
 * record each accounted-for database container in a shared processed list. The unsynced pass
 * depends on that list, so it must run after the others.
 */
namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Core.Objects;
    using System.IO;
    using System.Linq;

    using DAL.DbSetExtensions;

    using Helpers;

    using Microsoft.Practices.Unity;

    using Models;

    using NDSyncStorageSynchronizer.Interfaces;
    using NDSyncStorageSynchronizer.Model;

    using Rest.Contracts.Enums;
    using Rest.Contracts.Models;
    using Rest.Contracts.Models.V1;

    using ChangeCommand = DAL.Models.ChangeCommand;
    using SyncItem = DAL.Models.SyncItem;
    using NdContainerStatus = ZentaNor.Rest.Client.DTO.NdContainerStatus;
    using NdContainerTreeItem = ZentaNor.Rest.Client.DTO.NdContainerTreeItem;

    /// <summary>
    /// Implements the container tree manager contract; it holds no per-call state, since every list
    /// it builds is created inside the method that uses it.
    /// </summary>
    public class NdContainerTreeManager : AbstractEntity.INdContainerTreeManager
    {
        /// <summary>
        /// Used only to resolve a fresh INdSyncStorage for each public call; that instance is
        /// disposed when the call's using block ends.
        /// </summary>
        private readonly IUnityContainer unityContainer;

        /// <summary>
        /// Every REST call goes through CallRestSafely, and its outcome is checked through
        /// HasResult before Result is read.
        /// </summary>
        private readonly AbstractEntity.INdSyncClient ndSyncClient;

        /// <summary>
        /// Used only in the relink pass to decide which ancestor envelope id belongs to a
        /// repository.
        /// </summary>
        private readonly AbstractEntity.IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter;

        /// <summary>
        /// Builds the function that loads the user's container sync items in
        /// GetChangesFromContainersTrees.
        /// </summary>
        private readonly ISynchronizationFactory<List<SyncItem>> synchronizationFactory;

        /// <summary>
        /// A collection of container statuses that are handled by us.
        /// The system can return other statuses as well, but we don't process them.
        /// </summary>
        private static readonly string[] handledContainerInTreeStatuses =
            {
                "DELETE",
                "UNLINKED",
                "PURGE"
            };

        /// <summary>
        /// Used by the Except in the confirm step so that a status already handled in the first
        /// status pass is not processed again.
        /// </summary>
        private static readonly NdContainerStatusEqualityComparer ndContainerStatusEqualityComparer = new NdContainerStatusEqualityComparer();



        /// <summary>
        /// Dependencies are stored as given for use by the methods below.
        /// </summary>
        public NdContainerTreeManager(
            IUnityContainer unityContainer,
            AbstractEntity.INdSyncClient ndSyncClient,
            AbstractEntity.IEnvelopeIdToNdSyncContainerTypeConverter envelopeIdToNdSyncContainerTypeConverter,
            ISynchronizationFactory<List<SyncItem>> synchronizationFactory)
        {
            this.unityContainer = unityContainer;
            this.ndSyncClient = ndSyncClient;
            this.envelopeIdToNdSyncContainerTypeConverter = envelopeIdToNdSyncContainerTypeConverter;
            this.synchronizationFactory = synchronizationFactory;
        }



        /// <summary>
        /// Computes commands for one container and its subtree. The user's local record for
        /// containerId must exist, or NotfoundError is returned with an empty list. A failed tree
        /// fetch is returned the same way, with an empty list. Only after both checks succeed are
        /// the tree and the sync items compared.
        /// </summary>
        public OperationResult<List<ChangeCommand>> GetContainerChanges(string containerId, string currentUserId)
        {
            List<ChangeCommand> ndContainerTreeChangeCommands = new List<ChangeCommand>();
            // The single storage instance used by every query and pass below; it is disposed
            // before the successful result is returned.
            using(DAL.INdSyncStorage ndSyncStorage = unityContainer.Resolve<DAL.INdSyncStorage>())
            {
                // Loaded into memory once, so the many envelope-id lookups below scan this list
                // instead of querying the store again.
                List<DAL.Models.NdContainer> ndContainerInDbs = ndSyncStorage.NdContainers
                    .Where(ndContainer => ndContainer.UserId == currentUserId)
                    .ToList();

                DAL.Models.NdContainer synchronizedContainer = FindNdContainerByEnvelopeId(ndContainerInDbs, containerId);
                if(synchronizedContainer == null)
                {
                    return new OperationResult<List<ChangeCommand>>
                               {
                                   Status = OperationStatus.NotfoundError,
                                   Result = ndContainerTreeChangeCommands
                               };
                }

                var ndSyncOperation = ndSyncClient.CallRestSafely(client => client.GetContainerTree(containerId));
                if(ndSyncOperation.HasResult == false)
                {
                    // The failed operation is wrapped together with the empty list, so callers
                    // always receive a non-null list.
                    return new OperationResult<List<ChangeCommand>>(ndSyncOperation, ndContainerTreeChangeCommands);
                }

                var containerTree = ndSyncOperation.Result;

                // The single tree goes through the params overload as a one-element array;
                // ancestors come out unsynchronized and subtree items synchronized.
                List<NdContainerTreeItemExtended> ndContainerTreeChanges = GetAllNdContainersInTrees(containerTree);
                // These sync items are matched by envelope id against each item's IsSynchronized
                // flag in the change pass.
                var synchronizedContainerWithItsSubContainers = ndSyncStorage.SyncItems.GetSynchonizedContainerWithItsSubContainers(containerId, currentUserId);

                List<DAL.Models.NdContainer> processedNdContainers = new List<DAL.Models.NdContainer>();

                PopulateChangeCommandsForChangedContainers(ndContainerTreeChanges, ndContainerInDbs, synchronizedContainerWithItsSubContainers, ndContainerTreeChangeCommands,
                                                           processedNdContainers, currentUserId);

                // Limits the unsynced pass to the child containers storage returns for this
                // container, so records elsewhere are never reported here.
                var allNdContainerFromDb = ndSyncStorage.NdContainers.GetAllChildNdContainers(synchronizedContainer);

                // Any of those children that no earlier pass put into processedNdContainers gets
                // an UNSYNCED command.
                PopulateChangeCommandsForUnsyncedContainers(allNdContainerFromDb, processedNdContainers, ndContainerTreeChangeCommands);
            }

            return OperationResult.Successful(ndContainerTreeChangeCommands);
        }


        /// <summary>
        /// Entry point for all of the user's synchronized trees. A failed REST call returns its
        /// status with an empty list, so the comparison never runs without trees.
        /// </summary>
        public OperationResult<List<ChangeCommand>> GetContainersChanges(string currentUserId)
        {
            var restResponse = ndSyncClient.CallRestSafely(client => client.GetSynchronizedContainersTrees());
            if(restResponse.HasResult == false)
            {
                return new OperationResult<List<ChangeCommand>>(restResponse, new List<ChangeCommand>());
            }

            return OperationResult.Successful(GetChangesFromContainersTrees(restResponse.Result, currentUserId));
        }

        /// <summary>
        /// The order of steps matters. Status commands come first, then relinks, then tree changes,
        /// then unsynced records, and finally the statuses reported by the confirm call. Each step
        /// marks records processed so that the unsynced step leaves them alone.
        /// </summary>
        private List<ChangeCommand> GetChangesFromContainersTrees(NdContainerTreeItem[] syncedContainersTrees, string currentUserId)
        {
            List<ChangeCommand> ndContainerTreeChangeCommands = new List<ChangeCommand>();
            using(DAL.INdSyncStorage ndSyncStorage = unityContainer.Resolve<DAL.INdSyncStorage>())
            {
                List<DAL.Models.NdContainer> ndContainerInDbs = ndSyncStorage.NdContainers
                    .Where(ndContainer => ndContainer.UserId == currentUserId)
                    .ToList();

                List<DAL.Models.NdContainer> processedNdContainers = new List<DAL.Models.NdContainer>();

                // Only trees with a non-blank status become status records; the list is kept so
                // the confirm step can skip statuses that were already handled.
                var containersWithStatuses = syncedContainersTrees
                    .Where(containerInTree => String.IsNullOrWhiteSpace(containerInTree.Status) == false)
                    .Select(containerInTree => new NdContainerStatus
                                                   {
                                                       ContainerEnvelopeId = containerInTree.EnvelopeId,
                                                       Status = containerInTree.Status
                                                   })
                    .ToList();

                // This pass marks each matched record's whole stored tree as processed, so those
                // records cannot later be reported as UNSYNCED.
                PopulateChangeCommandsForContainersWithStatuses(containersWithStatuses, ndContainerInDbs, ndContainerTreeChangeCommands, processedNdContainers, ndSyncStorage);

                // Only trees with a blank status go on to the change comparison.
                var containersWithoutStatuses = syncedContainersTrees
                    .Where(containerInTree => String.IsNullOrWhiteSpace(containerInTree.Status))
                    .ToArray();

                // Candidates for the relink pass, which matches tree roots and their repository
                // ancestors against these records.
                var notLinkedNdContainersInDb = ndContainerInDbs
                    .Where(ndContainer => ndContainer.IsLinked == false)
                    .ToList();

                // Receives every tree, including those that carry a status, not just the
                // blank-status ones.
                var relinkedNdContainers = PopulateChangeCommandsForRelinkedContainers(
                    syncedContainersTrees, notLinkedNdContainersInDb, ndContainerTreeChangeCommands, processedNdContainers, ndSyncStorage);

                // Removes the trees returned by the relink pass from the change comparison, using
                // NdContainerTreeItem's own equality.
                var ndContainerFiltered = containersWithoutStatuses
                    .Except(relinkedNdContainers)
                    .ToArray();

                var allTreesNdContainers = GetAllNdContainersInTrees(ndContainerFiltered);

                // The delegate is handed to the factory with RefreshMode.StoreWins, so tracked
                // sync item entities take their values from the database rather than from pending
                // local changes.
                Func<List<SyncItem>> getSynchronizedItem = () => ndSyncStorage.SyncItems.GetSynchronizedContainers(currentUserId).ToList();
                var synchronizationModel = new SynchronizationFunctionModel<List<SyncItem>>()
                    .InitModel(ndSyncStorage, typeof(DAL.Models.SyncItem), getSynchronizedItem, RefreshMode.StoreWins);

                // The function's result serves as the user's container sync items for the change
                // pass.
                var containerSyncItemsInDb = synchronizationFactory
                    .CreateSynchronizationFunction(synchronizationModel).GetFunction();

                PopulateChangeCommandsForChangedContainers(
                    allTreesNdContainers, ndContainerInDbs, containerSyncItemsInDb, ndContainerTreeChangeCommands, processedNdContainers, currentUserId);

                // Runs over every local record of the user, so any record that no earlier pass
                // marked processed gets an UNSYNCED command. It runs before the confirm step
                // below, which therefore cannot prevent these commands.
                PopulateChangeCommandsForUnsyncedContainers(ndContainerInDbs, processedNdContainers, ndContainerTreeChangeCommands);

                // If the confirm call fails, the commands built so far are still returned and no
                // further statuses are added.
                var ndSyncOperation = ndSyncClient.CallRestSafely(client => client.ConfirmContainerTree());
                if(ndSyncOperation.HasResult)
                {
                    var containersStatusesOnServer = ndSyncOperation.Result;
                    // Keeps only server statuses that the comparer finds no equal for among the
                    // statuses already handled, so the second status pass emits commands only for
                    // new ones.
                    var changedContainersStatuses = containersStatusesOnServer.Except(containersWithStatuses, ndContainerStatusEqualityComparer);

                    PopulateChangeCommandsForContainersWithStatuses(changedContainersStatuses, ndContainerInDbs, ndContainerTreeChangeCommands, processedNdContainers, ndSyncStorage);
                }

                return ndContainerTreeChangeCommands;
            }
        }

        /// <summary>
        /// This will take the container trees and get all specific info on things like parent envelopeIid for the container
        /// so the sync can be completed without need to have another trip to server for required info
        /// </summary>
        private List<NdContainerTreeItemExtended> GetAllNdContainersInTrees(params NdContainerTreeItem[] syncedContainersTrees)
        {
            // Ancestor items are built with IsSynchronized false, and the walked subtree items
            // below with true.
            var syncedNdContainers = GetSynchronizedNdContainersAncestorsInfo(syncedContainersTrees);

            // Union and Distinct rely on NdContainerTreeItemExtended's equality, so whether an
            // item that appears both as an ancestor and as a subtree item is kept once depends on
            // that type.
            return syncedContainersTrees
                .SelectMany(GetSynchronizedNdContainersInfo)
                .Union(syncedNdContainers)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Gets info on the ancestors of the synchronized containers.
        /// </summary>
        /// <param name="syncedContainersTrees">Synchronized all containers trees.</param>
        /// <returns>All synced ancestors NdContainers info.</returns>
        private IEnumerable<NdContainerTreeItemExtended> GetSynchronizedNdContainersAncestorsInfo(IEnumerable<NdContainerTreeItem> syncedContainersTrees)
        {
            // Materialised so that every ancestor's parent lookup below scans the same complete
            // list, which gathers ancestors from all trees.
            var ancestorsTreeItems = syncedContainersTrees
                .SelectMany(ndContainerTree => ndContainerTree.Ancestors)
                .ToList();

            // Deferred; it runs when Union in the caller enumerates it. Each ancestor's parent id
            // is searched among all collected ancestors and is null when none matches.
            return ancestorsTreeItems.Select(ancestorTreeItem => new NdContainerTreeItemExtended(ancestorTreeItem, GetParentEnvelopeId(ancestorsTreeItems, ancestorTreeItem), false));
        }

        private string GetParentEnvelopeId(IEnumerable<NdContainerTreeItem> allAncestorsNdContainers, NdContainerTreeItem ndContainerTreeItem)
        {
            // The parent is the first item whose Path joined with its Name equals the child's
            // Path. For example, Path "Root" and Name "Docs" combine to Root plus the platform
            // separator plus Docs, which matches a child whose Path is exactly that string.
            // Matching is exact string equality, and with no match ?. yields null.
            return allAncestorsNdContainers
                .FirstOrDefault(parentNdContainer => Path.Combine(parentNdContainer.Path, parentNdContainer.Name) == ndContainerTreeItem.Path)?
                .EnvelopeId;
        }

        /// <summary>
        /// Walks one synchronized tree depth-first with an explicit stack, recording every node as
        /// synchronized.
        /// </summary>
        private IEnumerable<NdContainerTreeItemExtended> GetSynchronizedNdContainersInfo(NdContainerTreeItem syncedContainerTree)
        {
            var synchronizedNdContainers = new List<NdContainerTreeItemExtended>();

            // Only the root's parent comes from path matching against its own Ancestors; every
            // descendant's parent is taken from the tree structure.
            var parentEnvelopeId = GetParentEnvelopeId(syncedContainerTree.Ancestors, syncedContainerTree);
            var syncedNdContainers = StackBuilder
                .Create<(NdContainerTreeItem NdContainerTreeItem, string ParentContainerEnvelopeId)>((syncedContainerTree, parentEnvelopeId));
            // Each popped node is recorded with the parent id it was pushed with, and its children
            // are pushed with the popped node's EnvelopeId. Because the stack is last-in
            // first-out, later siblings are recorded before earlier ones.
            while(syncedNdContainers.Any())
            {
                var (ndContainerTreeItem, parentContainerEnvelopeId) = syncedNdContainers.Pop();

                synchronizedNdContainers.Add(new NdContainerTreeItemExtended(ndContainerTreeItem, parentContainerEnvelopeId, true));
                // A null SubContainers is treated as a leaf, not as an error.
                foreach(NdContainerTreeItem subContainer in ndContainerTreeItem.SubContainers ?? Enumerable.Empty<NdContainerTreeItem>())
                {
                    syncedNdContainers.Push((subContainer, ndContainerTreeItem.EnvelopeId));
                }
            }

            return synchronizedNdContainers;
        }

        /// <summary>
        /// Turns server statuses into commands for matching local records and marks each matched
        /// record's whole stored tree as processed.
        /// </summary>
        private void PopulateChangeCommandsForContainersWithStatuses(
            IEnumerable<NdContainerStatus> ndContainersStatuses, IEnumerable<DAL.Models.NdContainer> ndContainersInDb,
            List<ChangeCommand> containerChangeCommands, List<DAL.Models.NdContainer> processedNdContainers, DAL.INdSyncStorage ndSyncStorage)
        {
            // Deferred and enumerated once by the loop. Statuses outside the handled three are
            // dropped by exact, case-sensitive comparison, and so are statuses whose envelope id
            // matches no local record.
            var ndContainersInDbWithStatuses = ndContainersStatuses
                .Where(containerWithStatus => handledContainerInTreeStatuses.Contains(containerWithStatus.Status))
                .Select(containerWithStatus => new
                                                   {
                                                       NdContainer = FindNdContainerByEnvelopeId(ndContainersInDb, containerWithStatus.ContainerEnvelopeId),
                                                       ContainerStatusInTree = containerWithStatus.Status
                                                   })
                .Where(ndContainerWithStatus => ndContainerWithStatus.NdContainer != null);

            foreach(var ndContainerInDbWithStatus in ndContainersInDbWithStatuses)
            {
                var ndContainerInDb = ndContainerInDbWithStatus.NdContainer;
                var ndContainerStatusPerServer = ndContainerInDbWithStatus.ContainerStatusInTree;

                // If the record is already unlinked locally and the server also says UNLINKED, no
                // command is needed. Its tree is still marked processed, so it is not reported as
                // UNSYNCED.
                if(ndContainerInDb.IsLinked == false && ndContainerStatusPerServer == "UNLINKED")
                {
                    processedNdContainers.AddRange(ndSyncStorage.NdContainers.GetNdContainerTree(ndContainerInDb));
                }
                else
                {
                    // The server status string is used directly as the command name.
                    CreateAndAddChangeCommandToList(ndContainerStatusPerServer, containerChangeCommands, ndContainerInDb);

                    if(ndContainerStatusPerServer == "PURGE")
                    {
                        // PURGE is always followed by UNLINKED for the same record. If the server
                        // also sent UNLINKED for it, the duplicate check drops the second one,
                        // because both commands have a null parent id.
                        CreateAndAddChangeCommandToList("UNLINKED", containerChangeCommands, ndContainerInDb);
                    }

                    processedNdContainers.AddRange(ndSyncStorage.NdContainers.GetNdContainerTree(ndContainerInDb));
                }
            }
        }

        /// <summary>
        /// This method takes not linked NdContainers in our storage and compares them to our synchronized NdContainers
        /// If we find a match in our synchronized NdContainers we get such NdContainer trees and we add them for sync process to complete with change commands for such NdContainers.
        /// </summary>
        /// <param name="syncedContainersTrees">Synchronized NdContainer trees.</param>
        /// <param name="notLinkedNdContainersInDb">Not linked NdContainers.</param>
        /// <param name="containersChangeCommands">List with Change commands for NdContainers.</param>
        /// <param name="processedNdContainers">Previously processed(not unsynced) NdContainers.</param>
        /// <param name="ndSyncStorage">NdSyncStorage for getting appropriate data.</param>
        private IEnumerable<NdContainerTreeItem> PopulateChangeCommandsForRelinkedContainers(
            IEnumerable<NdContainerTreeItem> syncedContainersTrees, List<DAL.Models.NdContainer> notLinkedNdContainersInDb,
            List<ChangeCommand> containersChangeCommands, List<DAL.Models.NdContainer> processedNdContainers, DAL.INdSyncStorage ndSyncStorage)
        {
            // Candidate trees are those whose root envelope id matches a local record that is not
            // linked.
            var maybeRelinkedNdContainersInTrees = syncedContainersTrees
                .Where(containerTree => found(containerTree.EnvelopeId))
                .ToList();

            // For each candidate, the first ancestor the converter reports as a repository is
            // taken. Trees with null Ancestors or no repository ancestor give null, which is
            // filtered out. Distinct ensures each repository is handled once.
            var maybeRelinkedNdContainersRepositoriesIds = maybeRelinkedNdContainersInTrees
                .Select(containerTree => containerTree
                             .Ancestors?
                             .FirstOrDefault(ancestor => envelopeIdToNdSyncContainerTypeConverter.IsRepository(ancestor.EnvelopeId))?
                             .EnvelopeId)
                .Where(repositoryId => string.IsNullOrWhiteSpace(repositoryId) == false)
                .Distinct();

            foreach(var maybeRelinkedNdContainersRepositoryId in maybeRelinkedNdContainersRepositoriesIds)
            {
                // The repository itself must also be an unlinked local record; otherwise no RELINK
                // is produced for it.
                var ndContainerUnlinkedInDb = FindNdContainerByEnvelopeId(notLinkedNdContainersInDb, maybeRelinkedNdContainersRepositoryId);
                if(ndContainerUnlinkedInDb == null)
                {
                    continue;
                }

                // The RELINK command is built from the repository's local record, and then the
                // repository and all of its stored children are marked processed.
                CreateAndAddChangeCommandToList("RELINK", containersChangeCommands, ndContainerUnlinkedInDb);

                processedNdContainers.Add(ndContainerUnlinkedInDb);
                processedNdContainers.AddRange(ndSyncStorage.NdContainers.GetAllChildNdContainers(ndContainerUnlinkedInDb));
            }

            // Returns every candidate tree, including those whose repository produced no RELINK,
            // so the caller excludes all of them from the change comparison.
            return maybeRelinkedNdContainersInTrees;

            // Local predicate for the candidate filter above; it is true when the envelope id
            // belongs to an unlinked local record.
            bool found(string envelopeId)
            {
                var maybeRelinkedNdContainerRepositoryInDb = FindNdContainerByEnvelopeId(notLinkedNdContainersInDb, envelopeId);

                return maybeRelinkedNdContainerRepositoryInDb != null;
            }
        }

        /// <summary>
        /// Compares each flattened tree item with the local record that has the same envelope id
        /// and with the sync items, and emits CONTAINER, RENAME, MOVE or UNSYNCED as needed.
        /// </summary>
        private void PopulateChangeCommandsForChangedContainers(
            IEnumerable<NdContainerTreeItemExtended> allTreesNdContainers, IEnumerable<DAL.Models.NdContainer> linkedNdContainersInDb,
            IEnumerable<DAL.Models.SyncItem> containerSyncItemsInDb, List<ChangeCommand> containersChangeCommands,
            List<DAL.Models.NdContainer> processedNdContainers, string userId)
        {
            foreach (var ndContainer in allTreesNdContainers)
            {
                var ndContainerInDb = FindNdContainerByEnvelopeId(linkedNdContainersInDb, ndContainer.EnvelopeId);

                if(ndContainerInDb == null)
                {
                    // An item with no local record gets only a CONTAINER command; it is not marked
                    // processed because there is no record to mark.
                    CreateAndAddChangeCommandToList("CONTAINER", containersChangeCommands, ndContainer, userId);
                    continue;
                }

                // A rename and a move can both be reported for the same item.
                if (IsContainerRenamed(ndContainerInDb.NdName, ndContainer.Name))
                {
                    CreateAndAddChangeCommandToList("RENAME", containersChangeCommands, ndContainer, userId);
                }

                if (IsContainerMoved(ndContainerInDb, ndContainer))
                {
                    CreateAndAddChangeCommandToList("MOVE", containersChangeCommands, ndContainer, userId);
                }

                var containerSyncItemInDb = FindContainerSyncItemByEnvelopeId(containerSyncItemsInDb, ndContainer.EnvelopeId);
                // For example, a subtree item (IsSynchronized true) with no sync item gets
                // CONTAINER, while an ancestor item (false) that still has a sync item gets
                // UNSYNCED; otherwise nothing is added here.
                if(ndContainer.IsSynchronized && containerSyncItemInDb == null)
                {
                    CreateAndAddChangeCommandToList("CONTAINER", containersChangeCommands, ndContainer, userId);
                }
                else if(ndContainer.IsSynchronized == false && containerSyncItemInDb != null)
                {
                    CreateAndAddChangeCommandToList("UNSYNCED", containersChangeCommands, ndContainer, userId);
                }

                // The record is marked processed even when no command was added, which keeps it
                // out of the unsynced pass.
                processedNdContainers.Add(ndContainerInDb);
            }
        }

        private DAL.Models.NdContainer FindNdContainerByEnvelopeId(IEnumerable<DAL.Models.NdContainer> ndContainersInDb, string ndContainerEnvelopeId)
        {
            // A linear scan that returns the first record with an equal envelope id, or null when
            // none matches.
            return ndContainersInDb.FirstOrDefault(ndContainer => ndContainer.EnvelopeId == ndContainerEnvelopeId);
        }

        /// <summary>
        /// Builds a command from a local record only. The name comes from NdName, the path from the
        /// loaded parent's ContainerNdPath (null without a parent), the parent id is null,
        /// IsSynchronized is false, and the user id is taken from the record.
        /// </summary>
        private void CreateAndAddChangeCommandToList(string changeCommandType, List<ChangeCommand> containerChangeCommands, DAL.Models.NdContainer ndContainerInfo)
        {
            var ndContainerTreeItemExtended = new NdContainerTreeItemExtended(
                new NdContainerTreeItem
                    {
                        EnvelopeId = ndContainerInfo.EnvelopeId,
                        Identifier = ndContainerInfo.Identifier,
                        Name = ndContainerInfo.NdName,
                        Path = ndContainerInfo.ParentContainer?.ContainerNdPath
                    },
                null,
                false);

            CreateAndAddChangeCommandToList(changeCommandType, containerChangeCommands, ndContainerTreeItemExtended, ndContainerInfo.UserId);
        }

        private void CreateAndAddChangeCommandToList(
            string changeCommandType, List<ChangeCommand> containerChangeCommands, NdContainerTreeItemExtended containerInfo, string userId)
        {
            // Skips the add when a command with the same name, item id and parent id already
            // exists. For example, two UNLINKED commands for record X with null parent collapse
            // into one, but a MOVE with a different parent is kept.
            if(containerChangeCommands.Any(
                      changeCommand => changeCommand.Command == changeCommandType
                                       && changeCommand.ItemId == containerInfo.EnvelopeId
                                       && changeCommand.ParentContainerId == containerInfo.ParentEnvelopeId))
            {
                return;
            }

            var ndContainerChangeCommand = CreateContainerChangeCommand(changeCommandType, containerInfo, userId);
            containerChangeCommands.Add(ndContainerChangeCommand);
        }

        private ChangeCommand CreateContainerChangeCommand(string changeCommandType, NdContainerTreeItemExtended containerInfo, string userId)
        {
            // IsContainer is set on every command built here; IsItemSynchronized carries the
            // item's synchronized flag.
            var ndContainerChangeCommand = new DAL.Models.ChangeCommand
                                               {
                                                   UserId = userId,
                                                   Command = changeCommandType,
                                                   ItemId = containerInfo.EnvelopeId,
                                                   ItemIdentifier = containerInfo.Identifier,
                                                   ParentContainerId = containerInfo.ParentEnvelopeId,
                                                   Name = containerInfo.Name,
                                                   Path = containerInfo.Path,
                                                   IsContainer = true,
                                                   IsItemSynchronized = containerInfo.IsSynchronized
                                               };

            return ndContainerChangeCommand;
        }

        /// <summary>
        /// This method takes NdContainer treeview from our storage and compares it to our processed(not unsynced) NdContainers
        /// If we find NdContainers that weren't processed then we create unsync commands for them
        /// </summary>
        /// <param name="ndContainersInDb">NdContainer treeview from our storage.</param>
        /// <param name="processedNdContainers">processed(not unsynced) NdContainers.</param>
        /// <param name="containersChangeCommands">List with Change commands for NdContainers.</param>
        private void PopulateChangeCommandsForUnsyncedContainers(
            IEnumerable<DAL.Models.NdContainer> ndContainersInDb, IEnumerable<DAL.Models.NdContainer> processedNdContainers, List<ChangeCommand> containersChangeCommands)
        {
            // Except uses NdContainer's equality, so a record is skipped only if it equals one of
            // the records the earlier passes added.
            foreach(var ndContainer in ndContainersInDb.Except(processedNdContainers))
            {
                CreateAndAddChangeCommandToList("UNSYNCED", containersChangeCommands, ndContainer);
            }
        }

        private DAL.Models.SyncItem FindContainerSyncItemByEnvelopeId(IEnumerable<DAL.Models.SyncItem> containerSyncItemsInDb, string ndContainerEnvelopeId)
        {
            return containerSyncItemsInDb.FirstOrDefault(syncItem => syncItem.EnvelopeId == ndContainerEnvelopeId);
        }

        private bool IsContainerRenamed(string currentContainerNdName, string containerNdNameOnServer)
        {
            // Ordinal and case-sensitive, so "Docs" on the server against "docs" locally counts as
            // a rename.
            return currentContainerNdName.Equals(containerNdNameOnServer) == false;
        }

        private bool IsContainerMoved(DAL.Models.NdContainer ndContainerInDb, NdContainerTreeItemExtended ndContainerTreeItem)
        {
            // Plain string comparison of parent ids: null equals null, while null against "A1" or
            // "A1" against "B2" counts as a move.
            return ndContainerInDb.ParentContainerEnvelopeId != ndContainerTreeItem.ParentEnvelopeId;
        }
    }
}
