/*
 * Stores and prunes per-user change commands, then hands back an ordered, reduced list of them to
 * run. Incoming commands go through three steps. First, stored commands they make stale are
 * removed. Then stored commands that match an incoming one are updated in place. Any remaining
 * incoming commands are inserted, and all three steps are committed with one SaveChanges. Before
 * execution, pending commands are cut down (duplicates, UNLINKED covered by PURGE, DELETE plus
 * document change turned into MOVE) and sorted, and after execution each command is either removed
 * or flagged as failed. Each public method takes a storage context from the provider and disposes
 * it, except the overload that receives a context from its caller.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.DbSetExtensions;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Helpers;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class ChangeCommandsManager : IChangeCommandsManager
    {
        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        /// <summary>
        /// Used only by ProcessExecutedChangeCommand, for successful add-to-sync and
        /// remove-from-sync commands.
        /// </summary>
        private readonly ISyncContainerOperationsAdapter syncContainerOperationsAdapter;
        /// <summary>
        /// Receives only newly inserted commands, never updated or removed ones.
        /// </summary>
        private readonly IActionLogger actionLogger;

        public ChangeCommandsManager(INdSyncStorageProvider ndSyncStorageProvider,
            ISyncContainerOperationsAdapter syncContainerOperationsAdapter, IActionLogger actionLogger)
        {
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.syncContainerOperationsAdapter = syncContainerOperationsAdapter;
            this.actionLogger = actionLogger;
        }

        public void SaveChangeCommands(IEnumerable<ChangeCommand> changeCommands)
        {
            // The early return is required: SaveChangeCommandsToDb calls First() on the input,
            // which would throw on an empty sequence. It also avoids opening storage for nothing.
            if (changeCommands.IsEmpty())
            {
                return;
            }

            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                SaveChangeCommandsToDb(changeCommands, ndSyncStorage);
            }
        }
        /// <summary>
        /// Works on the caller's context and does not dispose it, but still calls SaveChanges on
        /// it, so anything else the caller has pending in that context is committed too.
        /// </summary>
        public void SaveChangeCommands(IEnumerable<ChangeCommand> changeCommands, INdSyncStorage ndSyncStorage)
        {
            if (changeCommands.IsEmpty())
            {
                return;
            }

            SaveChangeCommandsToDb(changeCommands, ndSyncStorage);
        }

        public void DeleteChangeCommands(ICollection<string> changeCommandEnvelopeIds, string userId)
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                // Rows are matched by ItemId against the envelope ids and by user. An empty id
                // collection removes nothing, though SaveChanges still runs.
                var commandsForDelete = ndSyncStorage.ChangeCommands
                      .Where(c => changeCommandEnvelopeIds.Contains(c.ItemId) && c.UserId == userId);
                ndSyncStorage.ChangeCommands.RemoveRange(commandsForDelete);
                ndSyncStorage.SaveChanges();
            }
        }

        private void SaveChangeCommandsToDb(IEnumerable<ChangeCommand> changeCommands, INdSyncStorage ndSyncStorage)
        {
            // The user id comes from the first command only, so all commands in one call are
            // expected to belong to a single user. Stored rows of other users are never examined.
            var userId = changeCommands.First().UserId;
            var changeCommandsInDb = ndSyncStorage.ChangeCommands.Where(c => c.UserId == userId).ToList();
            // Pruning runs before merging and also removes pruned rows from the in-memory list.
            // This stops the merge step from updating rows that are already marked for removal, so
            // the surviving copy receives the update instead.
            AdjustChangeCommandsInDb(changeCommands, changeCommandsInDb, ndSyncStorage);
            SaveChangeCommandsToDb(changeCommands, changeCommandsInDb, ndSyncStorage);
        }

        private void AdjustChangeCommandsInDb(IEnumerable<ChangeCommand> changeCommandsFromServer,
            ICollection<ChangeCommand> changeCommandsInDb, INdSyncStorage ndSyncStorage)
        {
            // ToList materialises the lazy rule queries, which enumerate changeCommandsInDb.
            // Without it, removing from that list inside the loop below would change the
            // collection while it is being enumerated.
            var commandsToDelete = DetectChangeCommandsToDeleteFromDb(changeCommandsFromServer, changeCommandsInDb).ToList();
            if (!commandsToDelete.Any())
            {
                return;
            }

            // This only marks the rows for removal. The actual delete happens at the SaveChanges
            // inside the merge step.
            ndSyncStorage.ChangeCommands.RemoveRange(commandsToDelete);
            foreach (var commandToDelete in commandsToDelete)
            {
                changeCommandsInDb.Remove(commandToDelete);
            }
        }

        private IEnumerable<ChangeCommand> DetectChangeCommandsToDeleteFromDb(IEnumerable<ChangeCommand> changeCommandsFromServer, ICollection<ChangeCommand> changeCommandsInDb)
        {
            // Union merges the three rule results and drops repeats under ChangeCommand equality,
            // so a row hit by several rules is queued once.
            return DetectUnsyncCommandsToDeleteFromDb(changeCommandsInDb, changeCommandsFromServer)
                .Union(DetectCreationCommandsToDeleteFromDb(changeCommandsInDb, changeCommandsFromServer))
                .Union(DetectDuplicateCommandsToDeleteFromDb(changeCommandsInDb, changeCommandsFromServer));

        }

        private IEnumerable<ChangeCommand> DetectUnsyncCommandsToDeleteFromDb(ICollection<ChangeCommand> changeCommandsInDb, IEnumerable<ChangeCommand> changeCommandsFromServer)
        {
            // A stored UNSYNCED command is dropped when the server sends a CONTAINER command for
            // the same ItemId. For example, stored UNSYNCED for item A plus incoming CONTAINER for
            // A removes the stored row.
            var unsyncChangeCommandsInDb = changeCommandsInDb.Where(c => c.Command == "UNSYNCED").ToList();

            return changeCommandsFromServer.Where(c => c.Command == "CONTAINER")
                .SelectMany(containerServerCommand => unsyncChangeCommandsInDb.Where(unsyncDbCommand => unsyncDbCommand.ItemId == containerServerCommand.ItemId));
        }

        private IEnumerable<ChangeCommand> DetectCreationCommandsToDeleteFromDb(ICollection<ChangeCommand> changeCommandsInDb, IEnumerable<ChangeCommand> changeCommandsFromServer)
        {
            // Stored "creation" commands are CONTAINER commands and every document change type.
            // Only these can be cancelled by an incoming removal.
            var creationChangeCommandsInDb = changeCommandsInDb.Where(c => c.Command == "CONTAINER" || ConstantValues.DocumentChangeCommandTypes.Contains(c.Command)).ToList();

            return changeCommandsFromServer.Where(c => ConstantValues.RemoveContainerChangeCommandTypes.Contains(c.Command))
                .SelectMany(deletionServerCommand => creationChangeCommandsInDb.Where(creationDbCommand => ShouldDeleteCreationCommand(creationDbCommand, deletionServerCommand)));
        }

        /// <summary>
        /// The cases are checked in order. A stored command whose parent is the removed item is
        /// always dropped. For the same item, a document command is dropped only if it shares the
        /// removal's parent: with removal A under P, stored document A under Q is kept, while A
        /// under P is dropped. A container command for the same item is always dropped.
        /// </summary>
        private bool ShouldDeleteCreationCommand(ChangeCommand creationCommand, ChangeCommand deletionCommand)
        {
            if (creationCommand.ParentContainerId == deletionCommand.ItemId)
            {
                return true;
            }

            var isSameItem = creationCommand.ItemId == deletionCommand.ItemId;
            if (isSameItem && !creationCommand.IsContainer)
            {
                return creationCommand.ParentContainerId == deletionCommand.ParentContainerId;
            }

            return isSameItem;
        }

        private IEnumerable<ChangeCommand> DetectDuplicateCommandsToDeleteFromDb(ICollection<ChangeCommand> changeCommandsInDb, IEnumerable<ChangeCommand> changeCommandsFromServer)
        {
            // Each incoming command collects the stored rows equal to it (same user, item, parent
            // and type). These rows are grouped by ItemId and then by type key, and every row
            // except the one with the highest SyncMod in each group is returned.
            return changeCommandsFromServer
                .SelectMany(serverChangeCommand => GetSameChangeCommands(serverChangeCommand, changeCommandsInDb))
                .GroupBy(changeCommand => changeCommand.ItemId, (_, changeCommandsForSameTarget) => changeCommandsForSameTarget)
                .SelectMany(DetectDuplicateCommands);
        }

        private IEnumerable<ChangeCommand> GetSameChangeCommands(
            ChangeCommand changeCommand, IEnumerable<ChangeCommand> allChangeCommands)
        {
            return allChangeCommands.Where(c =>
                c.UserId == changeCommand.UserId &&
                c.ItemId == changeCommand.ItemId &&
                c.ParentContainerId == changeCommand.ParentContainerId &&
                CheckIfSameTypeCommands(c, changeCommand));
        }

        private bool CheckIfSameTypeCommands(ChangeCommand changeCommand, ChangeCommand anotherChangeCommand)
        {
            // The check is asymmetric in form. If the first command is any document change type,
            // every other document change type counts as the same; otherwise the command strings
            // must match exactly.
            return ConstantValues.DocumentChangeCommandTypes.Contains(changeCommand.Command) ?
                   ConstantValues.DocumentChangeCommandTypes.Contains(anotherChangeCommand.Command) :
                   changeCommand.Command == anotherChangeCommand.Command;
        }

        private IEnumerable<ChangeCommand> DetectDuplicateCommands(IEnumerable<ChangeCommand> changeCommandsForSameTarget)
        {
            return changeCommandsForSameTarget
                .GroupBy(GetChangeCommandTypeKey, (_, changeCommandsOfSameType) => changeCommandsOfSameType)
                .SelectMany(GetDuplicateChangeCommandsToDelete);
        }

        private string GetChangeCommandTypeKey(ChangeCommand command)
        {
            // The first entry of the document type collection serves as the shared key, so all
            // document change types fall into one group.
            return ConstantValues.DocumentChangeCommandTypes.Contains(command.Command) ?
                   ConstantValues.DocumentChangeCommandTypes.First() :
                   command.Command;
        }

        private IEnumerable<ChangeCommand> GetDuplicateChangeCommandsToDelete(IEnumerable<ChangeCommand> duplicateChangeCommands)
        {
            // The row with the highest SyncMod survives. For SyncMod values 5, 7 and 3, the rows
            // with 5 and 3 are returned for deletion. With tied values, the stable sort keeps the
            // earliest in input order.
            return duplicateChangeCommands.OrderByDescending(command => command.SyncMod).Skip(1);
        }

        private void SaveChangeCommandsToDb(IEnumerable<ChangeCommand> changeCommandsToSave,
            ICollection<ChangeCommand> changeCommandsInDb, INdSyncStorage ndSyncStorage)
        {
            var newChangeCommands = new List<ChangeCommand>();
            foreach (var changeCommand in changeCommandsToSave)
            {
                // Matching runs against stored rows that survived pruning. Matched rows are
                // tracked entities, so the in-place update is persisted by the SaveChanges below.
                var sameChangeCommands = GetSameChangeCommands(changeCommand, changeCommandsInDb).ToList();

                if (!sameChangeCommands.Any())
                {
                    newChangeCommands.Add(changeCommand);
                }
                else
                {
                    UpdateChangeCommands(sameChangeCommands, changeCommand);
                }
            }

            SaveNewCommandsToDb(newChangeCommands, ndSyncStorage);
            // One SaveChanges commits the pruning removals, the in-place updates and the inserts
            // together.
            ndSyncStorage.SaveChanges();
            LogSavedCommands(newChangeCommands);
        }

        private void UpdateChangeCommands(IEnumerable<ChangeCommand> changeCommandsToUpdate, ChangeCommand updatedChangeCommand)
        {
            foreach (var commandToUpdate in changeCommandsToUpdate)
            {
                UpdateChangeCommand(commandToUpdate, updatedChangeCommand);
            }
        }

        private void UpdateChangeCommand(ChangeCommand changeCommandToUpdate, ChangeCommand updatedChangeCommand)
        {
            // Only payload fields are copied. UserId, ItemId, ParentContainerId, Command and
            // IsFailExecute stay as stored, so the row keeps its identity and its failure state.
            changeCommandToUpdate.Name = updatedChangeCommand.Name;
            changeCommandToUpdate.Path = updatedChangeCommand.Path;
            changeCommandToUpdate.ItemCreatedDate = updatedChangeCommand.ItemCreatedDate;
            changeCommandToUpdate.ItemModifiedDate = updatedChangeCommand.ItemModifiedDate;
            changeCommandToUpdate.MoveDestinationContainerId = updatedChangeCommand.MoveDestinationContainerId;
            changeCommandToUpdate.OfficialVersionNumber = updatedChangeCommand.OfficialVersionNumber;
            changeCommandToUpdate.SyncMod = updatedChangeCommand.SyncMod;
            changeCommandToUpdate.IsItemSynchronized = updatedChangeCommand.IsItemSynchronized;
        }

        private void SaveNewCommandsToDb(ICollection<ChangeCommand> newChangeCommands, INdSyncStorage ndSyncStorage)
        {
            if (newChangeCommands.Any())
            {
                ndSyncStorage.ChangeCommands.AddRange(newChangeCommands);
            }
        }

        private void LogSavedCommands(ICollection<ChangeCommand> savedChangeCommands)
        {
            if (savedChangeCommands.Any())
            {
                actionLogger.Log(ActionTextHelper.CommandsSavedMessage, savedChangeCommands);
            }
        }

        public List<ChangeCommand> GetChangeCommandsToExecute(string userId)
        {
            using (var storage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                // Commands flagged as failed are skipped until ResetFailedCommands clears the
                // flag.
                var changeCommandsToExecute = storage.ChangeCommands
                    .Where(changeCommand => changeCommand.UserId == userId && !changeCommand.IsFailExecute)
                    .ToList();

                // Optimisation changes both this list and the storage before sorting, so the
                // caller receives the reduced list.
                OptimizeChangeCommands(changeCommandsToExecute, storage);

                return SortChangeCommands(changeCommandsToExecute);
            }
        }

        private void OptimizeChangeCommands(ICollection<ChangeCommand> changeCommands, INdSyncStorage ndSyncStorage)
        {
            var optimizationAddCommands = new List<ChangeCommand>();
            var optimizationRemoveCommands = new List<ChangeCommand>();

            // Grouping is by ItemId only. Duplicate detection here therefore compares commands
            // with the same type key even when their parents differ, unlike the save path.
            foreach (var changeCommandsForSameItem in changeCommands.GroupBy(changeCommand => changeCommand.ItemId))
            {
                optimizationRemoveCommands.AddRange(DetectDuplicateCommands(changeCommandsForSameItem));
                // The purge and move checks see the whole item group, including commands already
                // queued as duplicates.
                DetectAndHandlePurgeCommand(changeCommandsForSameItem, optimizationRemoveCommands);

                DetectAndHandleMoveCommand(
                    changeCommandsForSameItem, ndSyncStorage,
                    optimizationAddCommands, optimizationRemoveCommands);
            }

            // SaveChanges is skipped when nothing changed.
            if (!optimizationRemoveCommands.Any() && !optimizationAddCommands.Any())
            {
                return;
            }

            if (optimizationAddCommands.Any())
            {
                ndSyncStorage.ChangeCommands.AddRange(optimizationAddCommands);
                foreach (var newCommand in optimizationAddCommands)
                {
                    // New MOVE commands join the list so they are sorted and returned with the
                    // rest.
                    changeCommands.Add(newCommand);
                }
            }

            if (optimizationRemoveCommands.Any())
            {
                ndSyncStorage.ChangeCommands.RemoveRange(optimizationRemoveCommands);
                foreach (var removedCommand in optimizationRemoveCommands)
                {
                    changeCommands.Remove(removedCommand);
                }
            }

            ndSyncStorage.SaveChanges();
        }

        private void DetectAndHandleMoveCommand(
            IEnumerable<ChangeCommand> changeCommandsForSameItem,
            INdSyncStorage ndSyncStorage,
            ICollection<ChangeCommand> optimizationAddCommands,
            ICollection<ChangeCommand> optimizationRemoveCommands)
        {
            // A document change plus a DELETE for the same item becomes a single MOVE. For
            // example: synced document X lives in P, DELETE X has parent P, and a change for X has
            // parent Q. With equal SyncMod, this produces a MOVE of X to Q and removes both
            // originals.
            var changeContainerCommand = changeCommandsForSameItem.FirstOrDefault(changeCommand => ConstantValues.DocumentChangeCommandTypes.Contains(changeCommand.Command));
            if (changeContainerCommand == null)
            {
                return;
            }
            var deleteDocumentChangeCommand = changeCommandsForSameItem.FirstOrDefault(changeCommand => changeCommand.Command == "DELETE");
            if (deleteDocumentChangeCommand == null)
            {
                return;
            }

            var synchronizedDocument = ndSyncStorage.SyncItems
                .GetSynchronizedItemsByEnvelopeId(deleteDocumentChangeCommand.ItemId, deleteDocumentChangeCommand.UserId)
                .FirstOrDefault(documentSyncItem => documentSyncItem.ParentContainerEnvelopeId == deleteDocumentChangeCommand.ParentContainerId);
            // No MOVE is produced if there is no synced copy at the DELETE's parent, or if the
            // change keeps the same parent. A differing SyncMod also blocks it, and then both
            // commands are left as they are.
            if (synchronizedDocument == null || synchronizedDocument.ParentContainerEnvelopeId == changeContainerCommand.ParentContainerId ||
                synchronizedDocument.SyncMod != changeContainerCommand.SyncMod)
            {
                return;
            }

            // The destination is the parent named by the document change command.
            var docMoveCommand = new ChangeCommand(synchronizedDocument, "MOVE")
            {
                MoveDestinationContainerId = changeContainerCommand.ParentContainerId
            };

            optimizationAddCommands.Add(docMoveCommand);
            optimizationRemoveCommands.Add(changeContainerCommand);
            optimizationRemoveCommands.Add(deleteDocumentChangeCommand);
        }

        private void DetectAndHandlePurgeCommand(IEnumerable<ChangeCommand> changeCommandsForSameItem, ICollection<ChangeCommand> optimizationRemoveCommands)
        {
            // When an item has a PURGE, its first UNLINKED command is dropped. PURGE itself is
            // kept.
            if (changeCommandsForSameItem.FirstOrDefault(changeCommand => changeCommand.Command == "PURGE") == null)
            {
                return;
            }

            var unlinkContainerCommand = changeCommandsForSameItem.FirstOrDefault(changeCommand => changeCommand.Command == "UNLINKED");
            if (unlinkContainerCommand == null)
            {
                return;
            }

            optimizationRemoveCommands.Add(unlinkContainerCommand);
        }

        private List<ChangeCommand> SortChangeCommands(List<ChangeCommand> changeCommands)
        {
            // The order is: removal container commands with the longest Path first, then other
            // container commands by command string and shortest Path first, then document commands
            // by SyncMod, and MOVE commands last. A null Path counts as length 0. For nested paths
            // this puts children before parents when removing, and parents before children
            // otherwise.
            var moveDocChanges = changeCommands.Where(changeCommand => changeCommand.Command == "MOVE").ToList();
            changeCommands = changeCommands.Except(moveDocChanges).ToList();

            var containerChanges = changeCommands.Where(changeCommand => changeCommand.IsContainer).ToList();
            var documentChanges = changeCommands.Except(containerChanges).OrderBy(documentChangeCommand => documentChangeCommand.SyncMod);

            var removeContainersChanges = containerChanges.Where(containerChangeCommand => ConstantValues.RemoveContainerChangeCommandTypes.Contains(containerChangeCommand.Command))
                .OrderByDescending(removeContainerChangeCommand => removeContainerChangeCommand.Path?.Length ?? 0);
            var otherContainersChanges = containerChanges.Except(removeContainersChanges).OrderBy(containerChangeCommand => containerChangeCommand.Command)
                .ThenBy(containerChangeCommand => containerChangeCommand.Path?.Length ?? 0);

            // Union also drops any repeated command across the four parts.
            return removeContainersChanges.Union(otherContainersChanges).Union(documentChanges).Union(moveDocChanges).ToList();
        }

        public void ProcessExecutedChangeCommand(ChangeCommand changeCommand, bool isExecutedSuccessfully)
        {
            // Add-to-sync and remove-from-sync commands are never looked up in storage. On success
            // the container operation is delegated; on failure nothing happens.
            if (CheckIfAlterSyncListCommand(changeCommand))
            {
                if (isExecutedSuccessfully)
                {
                    syncContainerOperationsAdapter.DeleteContainerOperation(changeCommand.ItemId, changeCommand.UserId, changeCommand.IsItemSynchronized);
                }

                return;
            }

            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                // The command is reloaded by Id in this context so that its removal or flag change
                // is tracked. If no stored row matches, nothing is changed.
                changeCommand = ndSyncStorage.ChangeCommands.FirstOrDefault(c => c.Id == changeCommand.Id);
                if (changeCommand == null)
                {
                    return;
                }

                // A success, or a failure that is not worth keeping, deletes the row. Otherwise
                // the row is flagged, which hides it from GetChangeCommandsToExecute until it is
                // reset.
                if (isExecutedSuccessfully || !ShouldPersistFailedToExecuteChangeCommand(changeCommand))
                {
                    ndSyncStorage.ChangeCommands.Remove(changeCommand);
                }
                else
                {
                    changeCommand.IsFailExecute = true;
                }

                ndSyncStorage.SaveChanges();
            }
        }

        private bool CheckIfAlterSyncListCommand(ChangeCommand changeCommand)
        {
            return changeCommand.Command == "ADD TO SYNC" ||
                   changeCommand.Command == "REMOVE FROM SYNC";
        }

        private bool ShouldPersistFailedToExecuteChangeCommand(ChangeCommand changeCommandFailedToExecute)
        {
            var isPersist = false;

            // Because && binds tighter than ||, the row is kept if it is a document command, or a
            // container removal command other than UNSYNCED. A failed container CONTAINER command,
            // for example, is deleted.
            if (!changeCommandFailedToExecute.IsContainer ||
                ConstantValues.RemoveContainerChangeCommandTypes.Contains(changeCommandFailedToExecute.Command) &&
                changeCommandFailedToExecute.Command != "UNSYNCED")
            {
                isPersist = true;
            }

            return isPersist;
        }

        public void ResetFailedCommands(string userId)
        {
            using (var ndSyncStorage = ndSyncStorageProvider.GetNdSyncStorage())
            {
                // ToList loads the rows before their flags are changed. All the updates are then
                // committed by a single SaveChanges.
                foreach (var changeCommand in ndSyncStorage.ChangeCommands
                             .Where(c => c.UserId == userId
                                    && c.IsFailExecute).ToList())
                {
                    changeCommand.IsFailExecute = false;
                }

                ndSyncStorage.SaveChanges();
            }
        }
    }
}
