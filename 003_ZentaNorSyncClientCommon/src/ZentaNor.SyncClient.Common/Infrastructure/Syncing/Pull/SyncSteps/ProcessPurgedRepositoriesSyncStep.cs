/*
 * Asks the verifier for repository status mismatches, keeps only those whose command is "PURGE",
 * and queues them. Execute always returns true.
 */
using System.Linq;
using System.Threading;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.Rest.Contracts.Models;
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.SyncSteps
{
    public class ProcessPurgedRepositoriesSyncStep : IPullSyncStep
    {
        private readonly ISynchronizedContentVerifier synchronizedContentVerifier;

        public ProcessPurgedRepositoriesSyncStep(ISynchronizedContentVerifier synchronizedContentVerifier) =>
            this.synchronizedContentVerifier = synchronizedContentVerifier;

        public bool Execute(string userId, IPullProcessor pullProcessor, CancellationToken token)
        {
            // The match is an exact, case-sensitive string comparison. Where is deferred, so the
            // filtering happens when the pull processor enumerates the sequence.
            IEnumerable<ChangeCommand> purgedRepositories = synchronizedContentVerifier.VerifyRepositoriesStatuses().Where(c => c.Command == "PURGE");
            pullProcessor.Add(purgedRepositories);
            return true;
        }
    }
}
