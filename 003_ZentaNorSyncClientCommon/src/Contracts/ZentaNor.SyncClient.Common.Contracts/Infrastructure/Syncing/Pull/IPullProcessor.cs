/*
 * Declares a pull pipeline: start processing, add batches of change commands, call CompleteAdding,
 * wait for completion, then read the PullActionResult sequence from Result.
 */
using System.Collections.Generic;
using System.Threading;
using ZentaNor.SyncClient.Common.DAL.Models;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull.Models;

namespace ZentaNor.SyncClient.Common.Infrastructure.Syncing.Pull
{
    public interface IPullProcessor
    {
        void Add(IEnumerable<ChangeCommand> changeCommands);
        void CompleteAdding();
        void WaitForCompletion(CancellationToken token);
        IEnumerable<PullActionResult> Result { get; }
        void StartProcessing();
        void StopProcessing();
    }
}
