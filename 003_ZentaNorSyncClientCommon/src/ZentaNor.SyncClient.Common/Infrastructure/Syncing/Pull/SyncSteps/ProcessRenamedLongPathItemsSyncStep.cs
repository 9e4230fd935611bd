/*
 * Turns renamed long-path items into change commands and queues them on the pull processor. Each
 * item produces one command for its own pull action. Items whose action is neither Create nor
 * Rename also get a "RENAME" command placed before it. Initialize must supply the item collection
 * before Execute runs.
 */
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.SyncSteps
{
    public class ProcessRenamedLongPathItemsSyncStep : IPullSyncStep
    {
        /// <summary>
        /// For these two action types no separate "RENAME" command is emitted; every other type
        /// gets one first.
        /// </summary>
        private static readonly PullActionType[] typesOfPullActionsWhichShouldBeModifiedAfterItemRenaming = new PullActionType[] { PullActionType.Create, PullActionType.Rename };
        private ICollection<LongPathItem> renamedLongPathItems;

        /// <summary>
        /// Returns this for chaining. A null collection makes ProcessLongPathItems throw on
        /// Execute.
        /// </summary>
        public ProcessRenamedLongPathItemsSyncStep Initialize(ICollection<LongPathItem> renamedLongPathItems)
        {
            this.renamedLongPathItems = renamedLongPathItems;
            return this;
        }

        /// <summary>
        /// Always reports success, even when the collection is empty and nothing is queued.
        /// </summary>
        public bool Execute(string userId, IPullProcessor pullProcessor, CancellationToken token)
        {
            var longPathItems = ProcessLongPathItems();
            pullProcessor.Add(longPathItems);

            return true;
        }

        /// <summary>
        /// The result is materialized with ToList, so the lazy generator below runs fully before
        /// the pull processor receives the commands.
        /// </summary>
        private List<ChangeCommand> ProcessLongPathItems()
        {
            return renamedLongPathItems
                .SelectMany(GetChangeCommandsForRenamedItems)
                .ToList();
        }

        /// <summary>
        /// Both commands for one item carry identical fields and differ only in Command. The flag
        /// forces "RENAME" and otherwise maps the item's pull action.
        /// </summary>
        private ChangeCommand CreateChangeCommandFromLongPathItem(LongPathItem longPathItem, bool createAdditionalRenameCommand)
        {
            return new ChangeCommand
            {
                Command = createAdditionalRenameCommand
                    ? "RENAME"
                    : SetCommandTypeFromPullAction(longPathItem.PullActionType, longPathItem.IsContainer),
                UserId = longPathItem.UserId,
                Name = longPathItem.Name,
                ItemId = longPathItem.EnvelopeId,
                IsContainer = longPathItem.IsContainer,
                ParentContainerId = longPathItem.ParentContainerEnvelopeId,
                Path = longPathItem.ParentContainerRelativePath,
                MoveDestinationContainerId = longPathItem.DestinationContainerEnvelopeId,
                SyncMod = longPathItem.SyncMod,
                IsItemSynchronized = longPathItem.IsItemSynchronized
            };
        }

        /// <summary>
        /// Create maps to "CONTAINER" for containers and "GET" for other items, Rename maps to
        /// "RENAME", Move maps to "MOVE", and any other type falls back to "GET".
        /// </summary>
        private string SetCommandTypeFromPullAction(PullActionType pullActionType, bool isContainer)
        {
            switch (pullActionType)
            {
                case PullActionType.Create:
                    return isContainer
                        ? "CONTAINER"
                        : "GET";
                case PullActionType.Rename:
                    return "RENAME";
                case PullActionType.Move:
                    return "MOVE";
                default:
                    return "GET";
            }
        }

        /// <summary>
        /// For example, a Move item yields "RENAME" then "MOVE", a non-container Create item yields
        /// only "GET", and a Rename item yields a single "RENAME".
        /// </summary>
        private IEnumerable<ChangeCommand> GetChangeCommandsForRenamedItems(LongPathItem longPathItem)
        {
            if (!typesOfPullActionsWhichShouldBeModifiedAfterItemRenaming.Contains(longPathItem.PullActionType))
            {
                yield return CreateChangeCommandFromLongPathItem(longPathItem, createAdditionalRenameCommand: true);
            }

            yield return CreateChangeCommandFromLongPathItem(longPathItem, createAdditionalRenameCommand: false);
        }
    }
}
