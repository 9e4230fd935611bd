using ZentaNor.SyncClient.Common.DAL;
using static ZentaNor.SyncClient.Common.DAL.DbSetExtensions.NdContainersDbSetExtensions;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Push
{
    public class PushSynchronizerHelper : IPushSynchronizerHelper
    {
        private readonly IPathHelper pathHelper;
        private readonly INdSyncStorageProvider ndSyncStorageProvider;
        /// <summary>
        /// Guards QueueOfDelayedFilePushActions between EnqueueDelayedFilePushAction, which adds to
        /// it, and ProcessDelayedFilePushActionsQueue, which edits and replaces it.
        /// </summary>
        private readonly object lockObject = new object();

        public PushSynchronizerHelper(IPathHelper pathHelper, INdSyncStorageProvider ndSyncStorageProvider)
        {
            this.pathHelper = pathHelper;
            this.ndSyncStorageProvider = ndSyncStorageProvider;
            this.QueueOfDelayedFilePushActions = new List<PushActionInfoDelayWrapper>();
        }

        public List<PushActionInfoDelayWrapper> QueueOfDelayedFilePushActions { get; set; }

        public void ProcessDelayedFilePushActionsQueue(IPushSynchronizer pushSynchronizer)
        {
            lock (this.lockObject)
            {
                List<PushActionInfoDelayWrapper> excludedFromTheListEvents = new List<PushActionInfoDelayWrapper>();
                // This call edits the queue in place: events folded into a Move are removed from
                // it before the expired ones are picked.
                List<PushActionInfoDelayWrapper> pushActionsList = this.GetPushActionsWithMoveEvents(this.QueueOfDelayedFilePushActions, out excludedFromTheListEvents);

                pushSynchronizer.EnqueueFromDelay(pushActionsList.Select(k => k.PushActionInfo));

                // Move wrappers are new objects that are not in the queue, so Except only drops
                // the expired entries just handed over. Except also keeps a single copy of any
                // equal entries left.
                this.QueueOfDelayedFilePushActions = this.QueueOfDelayedFilePushActions.Except(pushActionsList).ToList();
            }
        }

        private List<PushActionInfoDelayWrapper> DeleteItemsFromActionList(List<PushActionInfoDelayWrapper> listPushActionInfo, List<PushActionInfoDelayWrapper> listPushActionInfoForExcluding)
        {
            foreach (PushActionInfoDelayWrapper pushActionInfo in listPushActionInfoForExcluding)
            {
                listPushActionInfo.Remove(pushActionInfo);
            }

            return listPushActionInfo;
        }

        /// <summary>
        /// Move detection must run before the expiry check, so a Delete or Update already merged
        /// into a Move is not also sent on its own. The stored list is edited in place, and moves
        /// come first in the result, followed by expired items.
        /// </summary>
        private List<PushActionInfoDelayWrapper> GetPushActionsWithMoveEvents(List<PushActionInfoDelayWrapper> storedPushActionsInfo, out List<PushActionInfoDelayWrapper> excludedFromTheListEvents)
        {
            IList<PushActionInfoDelayWrapper> pushActionsWithMoveEvents = this.ListWithMoveEvents(storedPushActionsInfo, out excludedFromTheListEvents);

            this.DeleteItemsFromActionList(storedPushActionsInfo, excludedFromTheListEvents);

            var pushActionsWithExpiredTimeForWaiting = this.GetItemsWithExpiredWaitingTime(storedPushActionsInfo);

            List<PushActionInfoDelayWrapper> result = new List<PushActionInfoDelayWrapper>();
            result.AddRange(pushActionsWithMoveEvents);
            result.AddRange(pushActionsWithExpiredTimeForWaiting);

            return result;
        }

        private List<PushActionInfoDelayWrapper> GetItemsWithExpiredWaitingTime(List<PushActionInfoDelayWrapper> storedPushActionsInfo)
        {
            return storedPushActionsInfo.Where(k => k.ExpirationTimeForWaiting < DateTime.Now).ToList();
        }

        public void EnqueueDelayedFilePushAction(PushActionInfo pushActionInfo)
        {
            lock (this.lockObject)
            {
                PushActionInfoDelayWrapper pushActionInfoDelayWrapper = new PushActionInfoDelayWrapper(pushActionInfo, false);
                // This relies on the wrapper's equality, so an action equal to one already waiting
                // is not queued twice.
                if (!this.QueueOfDelayedFilePushActions.Contains(pushActionInfoDelayWrapper))
                {
                    this.QueueOfDelayedFilePushActions.Add(pushActionInfoDelayWrapper);
                }
            }
        }

        public IList<PushActionInfo> GetListWithMoveEventsFromCustomActionsList(List<PushActionInfo> pushActionInfo)
        {
            List<PushActionInfoDelayWrapper> excludedFromTheListEvents = new List<PushActionInfoDelayWrapper>();
            // Wrapping into a fresh list keeps the caller's list unchanged by the in-place
            // removal. The result holds the detected moves plus any wrapped action whose
            // ExpirationTimeForWaiting is already past.
            List<PushActionInfoDelayWrapper> listWithCustomActions = pushActionInfo.Select(k => new PushActionInfoDelayWrapper(k, true)).ToList();
            List<PushActionInfoDelayWrapper> pushActionsWithMoveEvents = this.GetPushActionsWithMoveEvents(listWithCustomActions, out excludedFromTheListEvents);

            return pushActionsWithMoveEvents.Select(k => k.PushActionInfo).ToList();
        }

        // This method based on the IO events received from the AbstractSynchronizer class in form of pushActionInfo entities.
        // The main purpose of the method is to detect move operations bwetween the different ZentaNor CLS/Folders
        // and execute it in place of Delete and Creation operations.
        // The detection of the main operations from the list is made by inspection the list of the multiple delete operations
        // that connected with one file name and detection of the specific Creation operation (update) IO that corresponds to one of the items
        // from this list.
        // Once the proper "creation operation" is found the operation for the file is replaced with the "Move operation".
        // Also, all the corresponding Delete operations are removed from the list.
        private IList<PushActionInfoDelayWrapper> ListWithMoveEvents(List<PushActionInfoDelayWrapper> storedPushActionsInfo, out List<PushActionInfoDelayWrapper> excludedFromTheListEvents)
        {
            List<PushActionInfoDelayWrapper> moveEvents = new List<PushActionInfoDelayWrapper>();
            excludedFromTheListEvents = new List<PushActionInfoDelayWrapper>();

            // Events are visited by descending PushActionType value. Within one type the sort is
            // stable, so list order decides which Update claims a shared Delete first.
            foreach (var delayedPushActionsFromList in storedPushActionsInfo.OrderByDescending(k => k.PushActionInfo.ActionType))
            {
                // An event already merged into a Move is never used a second time.
                if (excludedFromTheListEvents.Contains(delayedPushActionsFromList))
                {
                    continue;
                }

                var pushActionInfo = delayedPushActionsFromList.PushActionInfo;

                // Search for the  PushActionType.Delete event item with the same Path
                if (pushActionInfo.ActionType == PushActionType.Delete)
                {
                    // Another Delete event is not a creation, so it cannot form a Move with this event
                    List<PushActionInfoDelayWrapper> deletedEventsRelatedWithSpecificEvent = this.GetDeletedEventsRelatedWithSpecificEvent(storedPushActionsInfo, pushActionInfo).Where(k => k.PushActionInfo.ActionType != PushActionType.Delete).ToList();

                    if (deletedEventsRelatedWithSpecificEvent.Any())
                    {
                        PushActionInfoDelayWrapper relatedFirstEvent = deletedEventsRelatedWithSpecificEvent.FirstOrDefault();

                        // Delete all the events related with the same file that have the same Path as the first of them
                        // Choose the first event of the of the deletion events as related event for the Move event
                        // Add Move event and remove the result from the deleted list
                        excludedFromTheListEvents.AddRange(deletedEventsRelatedWithSpecificEvent.Where(k => k.PushActionInfo.ItemRelativePath == relatedFirstEvent.PushActionInfo.ItemRelativePath));
                        excludedFromTheListEvents.Add(delayedPushActionsFromList);

                        PushActionInfo moveToActionInfo = new PushActionInfo(PushActionType.Move, pushActionInfo.ItemRelativePath, pushActionInfo.UserId, null, relatedFirstEvent.PushActionInfo.ItemRelativePath, pushActionInfo.IsItemFile);
                        moveEvents.Add(new PushActionInfoDelayWrapper(moveToActionInfo, true));

                        this.GetMoveFromFolderReplace(delayedPushActionsFromList, pushActionInfo, storedPushActionsInfo, excludedFromTheListEvents, moveEvents);
                    }
                }

                if (pushActionInfo.ActionType == PushActionType.Update)
                {
                    // Search for the list of selfdeleted events related with specific update event
                    List<PushActionInfoDelayWrapper> selfDeletedEventsRelatedWithSpecificEvent = this.GetSelfDeletedEventsRelatedWithUpdateEvent(storedPushActionsInfo, pushActionInfo);

                    // Search for the list of events for the deleted files with the same Path
                    List<PushActionInfoDelayWrapper> deletedEventsRelatedWithSpecificEvent = this.GetDeletedEventsRelatedWithSpecificEvent(storedPushActionsInfo, pushActionInfo).Except(excludedFromTheListEvents).ToList();

                    if (deletedEventsRelatedWithSpecificEvent.Any())
                    {
                        // This is never null here because Any was checked. When several folders
                        // lost a file with this name, the earliest in list order wins.
                        PushActionInfoDelayWrapper relatedFirstEvent = deletedEventsRelatedWithSpecificEvent.FirstOrDefault();

                        // Delete the selfdeleted the events corresponding to the update event from the events list for exlusion from the common list
                        // Delete all the events related with the same file that have the same Path as the first of them
                        // Choose the first event of the of the deletion events as related event for the Move event
                        // Add Move event and remove the result from the deleted list
                        excludedFromTheListEvents.AddRange(selfDeletedEventsRelatedWithSpecificEvent);
                        // Only the Deletes at the chosen path are consumed; same-named Deletes at
                        // other paths stay for other Updates or for expiry.
                        excludedFromTheListEvents.AddRange(deletedEventsRelatedWithSpecificEvent.Where(k => k.PushActionInfo.ItemRelativePath == relatedFirstEvent.PushActionInfo.ItemRelativePath));
                        excludedFromTheListEvents.Add(delayedPushActionsFromList);

                        PushActionInfo moveToActionInfo = new PushActionInfo(PushActionType.Move, pushActionInfo.ItemRelativePath, pushActionInfo.UserId, null, relatedFirstEvent.PushActionInfo.ItemRelativePath, pushActionInfo.IsItemFile);
                        moveEvents.Add(new PushActionInfoDelayWrapper(moveToActionInfo, true));

                        this.GetMoveFromFolderReplace(delayedPushActionsFromList, pushActionInfo, storedPushActionsInfo, excludedFromTheListEvents, moveEvents);
                    }
                }
            }

            return moveEvents;
        }

        // If the file was in the folder structure tree that were changed with renaming of some part of it the first step that we should do
        // that to move all the folders that stay below in the tree (in the beginning of the path contains theirs names) to the new path
        private void GetMoveFromFolderReplace(PushActionInfoDelayWrapper pushActionInfoDelayWrapper, PushActionInfo pushActionInfo, List<PushActionInfoDelayWrapper> storedPushActionsInfo, List<PushActionInfoDelayWrapper> excludedFromTheListEvents, List<PushActionInfoDelayWrapper> moveEventsResults)
        {
            // A storage instance is opened for each detected move and disposed before returning.
            using (var ndSyncStorage = this.ndSyncStorageProvider.GetNdSyncStorage())
            {
                var ndContainers = ndSyncStorage.NdContainers.GetAllParentNdContainers(pushActionInfoDelayWrapper.PushActionInfo.ItemRelativePath, pushActionInfoDelayWrapper.PushActionInfo.UserId);

                foreach (var ndContainer in ndContainers)
                {
                    // Containers are matched to Delete events by last path segment only, taking
                    // the first match, e.g. container "New\Docs" pairs with a Delete of
                    // "Old\Docs".
                    var containerDeletedEvent = this.GetDeletedEventForFolder(storedPushActionsInfo, ndContainer.ContainerLocalPath);
                    if (containerDeletedEvent != null)
                    {
                        excludedFromTheListEvents.Add(containerDeletedEvent);

                        // Container moves are always sent as folders, with the container path as
                        // the item path and the deleted path as the other path.
                        PushActionInfo moveToActionInfo = new PushActionInfo(PushActionType.Move, ndContainer.ContainerLocalPath, pushActionInfo.UserId, null, containerDeletedEvent.PushActionInfo.ItemRelativePath, false);
                        moveEventsResults.Add(new PushActionInfoDelayWrapper(moveToActionInfo, true));
                    }
                }
            }
        }

        private List<PushActionInfoDelayWrapper> GetSelfDeletedEventsRelatedWithUpdateEvent(IList<PushActionInfoDelayWrapper> storedPushActionsInfo, PushActionInfo pushActionInfo)
        {
            // A Delete at the Update's own path is folded into the Move as well, so no separate
            // Delete is pushed for it.
            var result = storedPushActionsInfo.Where(k => k.PushActionInfo.ActionType == PushActionType.Delete && k.PushActionInfo.ItemRelativePath == pushActionInfo.ItemRelativePath);

            return result.ToList();
        }

        private List<PushActionInfoDelayWrapper> GetDeletedEventsRelatedWithSpecificEvent(IList<PushActionInfoDelayWrapper> storedPushActionsInfo, PushActionInfo pushActionInfo)
        {
            // Names are compared with ordinal, case-sensitive ==, so "a.txt" and "A.txt" do not
            // match. The event's own path is left out because a Delete there cannot be the source
            // of a move.
            var result = storedPushActionsInfo.Where(k => k.PushActionInfo.ActionType == PushActionType.Delete && Path.GetFileName(k.PushActionInfo.ItemRelativePath) == Path.GetFileName(pushActionInfo.ItemRelativePath) &&
                                                                                                        k.PushActionInfo.ItemRelativePath != pushActionInfo.ItemRelativePath);

            return result.ToList();
        }

        private PushActionInfoDelayWrapper GetDeletedEventForFolder(IList<PushActionInfoDelayWrapper> storedPushActionsInfo, string path)
        {
            return storedPushActionsInfo.FirstOrDefault(k => k.PushActionInfo.ActionType == PushActionType.Delete && Path.GetFileName(k.PushActionInfo.ItemRelativePath) == Path.GetFileName(path));
        }
    }
}
