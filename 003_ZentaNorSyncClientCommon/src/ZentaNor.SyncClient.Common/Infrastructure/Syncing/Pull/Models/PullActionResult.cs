/*
 * Immutable snapshot of a pull action, taken once in the constructor. It copies the action's type
 * and its skip and failure flags, plus the ids, name, user and synchronized flag from its change
 * command. Changes made to the action afterwards are not reflected here.
 */
using System;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models
{
    public class PullActionResult
    {
        public PullActionResult(PullActionBase pullAction)
        {
            PullActionType = pullAction.Type;
            TargetItemEnvelopeId = pullAction.ChangeCommand.ItemId;
            TargetItemName = pullAction.ChangeCommand.Name;
            // Only container actions have a container type. For any other action the cast yields
            // null, so IsContainer below is false.
            TargetContainerType = (pullAction as ContainerPullActionBase)?.ContainerType;

            // This flag comes from the skip reason, not from FailedToExecute, so it is set
            // independently of IsFailedToExecute.
            IsFailedToExecuteDueToLongPath = pullAction.SkipReason == PullActionSkipReason.ItemPathTooLong;
            IsFailedToExecute = pullAction.FailedToExecute;
            IsSkipped = pullAction.IsSkipped;
            UserId = pullAction.ChangeCommand.UserId;
            ParentContainerEnvelopeId = pullAction.ChangeCommand.ParentContainerId;
            DestinationContainerEnvelopeId = pullAction.ChangeCommand.MoveDestinationContainerId;
            IsItemSynchronized = pullAction.ChangeCommand.IsItemSynchronized;
        }

        public string UserId { get; }
        public PullActionType PullActionType { get; }
        public string TargetItemEnvelopeId { get; }
        public string TargetItemName { get; }
        public NdSyncContainerType? TargetContainerType { get; }
        public bool IsContainer => TargetContainerType != null;
        public bool IsFailedToExecuteDueToLongPath { get; }
        public bool IsFailedToExecute { get; }
        public bool IsSkipped { get; }
        public string ParentContainerEnvelopeId { get; }
        public string DestinationContainerEnvelopeId { get; }
        public bool IsItemSynchronized { get; }
    }
}
