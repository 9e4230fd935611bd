/*
 * Orders pull actions for processing by a weight per action type. The order is RemoveFromSync,
 * AddToSync, container removals, container creations, link state changes, document downloads,
 * document removals, and finally any other type. Among container removals longer paths come first;
 * among container creations shorter paths come first; all other ties compare equal. Null actions
 * sort after non-null ones.
 */
using System;
using System.Collections.Generic;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Actions;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models
{
    public class PullActionsToProcessComparer : IComparer<PullActionBase>
    {
        private const int ComparisonGreaterValue = 1;
        private const int ComparisonLessValue = -1;
        private const int ComparisonEqualValue = 0;
        /// <summary>
        /// Only the relative order of these weights matters; Compare never combines them
        /// arithmetically.
        /// </summary>
        private const int RemoveFromSyncPullActionWeight = 0;
        private const int AddToSyncPullActionWeight = 1;
        private const int RemoveContainerPullActionWeight = 2;
        private const int CreateContainerPullActionWeight = 4;
        private const int ChangeLinkStateActionWeight = 8;
        private const int DownloadDocumentPullActionWeight = 16;
        private const int RemoveDocumentPullActionWeight = 32;
        private const int DefaultPullActionWeight = int.MaxValue;

        public int Compare(PullActionBase firstPullAction, PullActionBase secondPullAction)
        {
            // A null first action returns 1 against a non-null one, so nulls go last; two nulls
            // are equal.
            if (firstPullAction == null)
            {
                return secondPullAction != null ? ComparisonGreaterValue : ComparisonEqualValue;
            }

            if (secondPullAction == null)
            {
                return ComparisonLessValue;
            }

            var firstPullActionWeight = GetPullActionWeight(firstPullAction);
            var secondPullActionWeight = GetPullActionWeight(secondPullAction);

            // For example, AddToSync (1) against a document Create (16) gives -1, so the AddToSync
            // comes first.
            var comparisonResult = firstPullActionWeight.CompareTo(secondPullActionWeight);

            if (comparisonResult == ComparisonEqualValue)
            {
                return ComparePullActionsWithSameWeights(firstPullActionWeight, firstPullAction, secondPullAction);
            }

            return comparisonResult;
        }

        private int GetPullActionWeight(PullActionBase pullAction)
        {
            switch (pullAction.Type)
            {
                case PullActionType.RemoveFromSync: return RemoveFromSyncPullActionWeight;
                case PullActionType.AddToSync: return AddToSyncPullActionWeight;
                case PullActionType.Delete:
                case PullActionType.Unsync:
                // Delete, Unsync and Purge share weights: a container removal (2) runs before any
                // creation, while a document removal (32) runs after all downloads.
                case PullActionType.Purge: return pullAction.ChangeCommand.IsContainer ? RemoveContainerPullActionWeight : RemoveDocumentPullActionWeight;
                case PullActionType.Create: return pullAction.ChangeCommand.IsContainer ? CreateContainerPullActionWeight : DownloadDocumentPullActionWeight;
                case PullActionType.Unlink:
                case PullActionType.Relink: return ChangeLinkStateActionWeight;
                // Update shares weight 16 with document creation, so those pairs compare equal.
                case PullActionType.Update: return DownloadDocumentPullActionWeight;
                // Any other type, such as Move or Rename, gets int.MaxValue and sorts last.
                default: return DefaultPullActionWeight;
            }
        }

        private int ComparePullActionsWithSameWeights(int pullActionWeight, PullActionBase firstPullAction, PullActionBase secondPullAction)
        {
            switch (pullActionWeight)
            {
                case RemoveContainerPullActionWeight: return CompareContainerRemovePullActions(firstPullAction, secondPullAction);
                case CreateContainerPullActionWeight: return CompareContainerCreatePullActions(firstPullAction, secondPullAction);
                default: return ComparisonEqualValue;
            }
        }

        /// <summary>
        /// The arguments are swapped. For paths of length 20 and 12, 12.CompareTo(20) gives -1, so
        /// the 20-character path sorts first.
        /// </summary>
        private int CompareContainerRemovePullActions(PullActionBase firstPullAction, PullActionBase secondPullAction)
        {
            return GetPullActionPathLength(secondPullAction)
                .CompareTo(GetPullActionPathLength(firstPullAction));
        }

        private int CompareContainerCreatePullActions(PullActionBase firstPullAction, PullActionBase secondPullAction)
        {
            return GetPullActionPathLength(firstPullAction)
                .CompareTo(GetPullActionPathLength(secondPullAction));
        }

        /// <summary>
        /// A null path counts as length 0, so it sorts last among container removals and first
        /// among container creations.
        /// </summary>
        private int GetPullActionPathLength(PullActionBase pullAction)
        {
            return pullAction.ChangeCommand.Path?.Length ?? 0;
        }
    }
}
