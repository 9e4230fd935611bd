/*
 * Deletes the stored change commands for the long-path items handed over by Initialize, matching
 * them by envelope id for the given user. It always reports success as a pull sync step.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.SyncSteps
{
    public class DeleteProcessedLongPathItemChangeCommandsSyncStep : IPullSyncStep
    {
        private readonly IChangeCommandsManager changeCommandsManager;
        /// <summary>
        /// Set by Initialize, which must run before Execute; Execute reads it without a null check.
        /// </summary>
        private ICollection<LongPathItem> renamedLongPathItems;

        public DeleteProcessedLongPathItemChangeCommandsSyncStep(IChangeCommandsManager changeCommandsManager)
        {
            this.changeCommandsManager = changeCommandsManager;
        }

        public bool Execute(string userId, IPullProcessor pullProcessor, CancellationToken token)
        {
            DeleteChangeCommandsForLongPathItems(userId);
            return true;
        }

        /// <summary>
        /// Returns the same instance, so it can be set up and used in one expression.
        /// </summary>
        public DeleteProcessedLongPathItemChangeCommandsSyncStep Initialize(
            ICollection<LongPathItem> renamedLongPathItems)
        {
            this.renamedLongPathItems = renamedLongPathItems;
            return this;
        }

        private void DeleteChangeCommandsForLongPathItems(string userId)
        {
            var itemIds = renamedLongPathItems.Select(item => item.EnvelopeId).ToList();
            changeCommandsManager.DeleteChangeCommands(itemIds, userId);
        }
    }
}
