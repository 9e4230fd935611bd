/*
 * Sorts pull action results into categories once, at construction, and keeps the overall success
 * flag beside them. Each result lands in exactly one collection, chosen by
 * GetCollectionForPullActionResult. The collections are exposed as enumerables and are filled only
 * in the constructor.
 */
using System.Collections.Generic;
using ZentaNor.SyncClient.Common.DAL.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models
{
    public class PullSyncResult
    {
        private readonly ICollection<PullActionResult> purgedRepositories = new List<PullActionResult>();
        private readonly ICollection<PullActionResult> unlinkedRepositories = new List<PullActionResult>();
        private readonly ICollection<PullActionResult> relinkedRepositories = new List<PullActionResult>();
        private readonly ICollection<PullActionResult> longPathItems = new List<PullActionResult>();
        private readonly ICollection<PullActionResult> skippedPullActions = new List<PullActionResult>();
        private readonly ICollection<PullActionResult> failedPullActions = new List<PullActionResult>();
        private readonly ICollection<PullActionResult> successfulPullActions = new List<PullActionResult>();

        public PullSyncResult(bool areAllChangesPulledSuccessfully, IEnumerable<PullActionResult> pullActionsResults)
        {
            AreAllChangesPulledSuccessfully = areAllChangesPulledSuccessfully;

            // A null pullActionsResults makes this foreach throw.
            foreach (var pullActionResult in pullActionsResults)
            {
                GetCollectionForPullActionResult(pullActionResult)
                    .Add(pullActionResult);
            }
        }

        public bool AreAllChangesPulledSuccessfully { get; }
        public IEnumerable<PullActionResult> PurgedRepositories => purgedRepositories;
        public IEnumerable<PullActionResult> UnlinkedRepositories => unlinkedRepositories;
        public IEnumerable<PullActionResult> RelinkedRepositories => relinkedRepositories;
        public IEnumerable<PullActionResult> LongPathItems => longPathItems;
        public IEnumerable<PullActionResult> SkippedPullActions => skippedPullActions;
        public IEnumerable<PullActionResult> FailedPullActions => failedPullActions;
        public IEnumerable<PullActionResult> SuccessfulPullActions => successfulPullActions;

        /// <summary>
        /// Precedence: repository Purge, Unlink and Relink first, whatever their outcome; then long
        /// path failures, then skipped results, then success or failure by IsFailedToExecute. For
        /// example, a failed repository Purge goes to purgedRepositories, and a document result
        /// that failed on a long path goes to longPathItems.
        /// </summary>
        private ICollection<PullActionResult> GetCollectionForPullActionResult(PullActionResult pullActionResult)
        {
            var isRepositoryType = pullActionResult.TargetContainerType == NdSyncContainerType.Repository;
            if (isRepositoryType)
            {
                switch (pullActionResult.PullActionType)
                {
                    case PullActionType.Purge: return purgedRepositories;
                    case PullActionType.Unlink: return unlinkedRepositories;
                    // Other action types on repositories fall through to the general checks below.
                    case PullActionType.Relink: return relinkedRepositories;
                }
            }

            if (pullActionResult.IsFailedToExecuteDueToLongPath)
            {
                return longPathItems;
            }

            if (pullActionResult.IsSkipped)
            {
                return skippedPullActions;
            }

            return !pullActionResult.IsFailedToExecute
                ? successfulPullActions
                : failedPullActions;
        }
    }
}
