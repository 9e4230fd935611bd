/*
 * Declares how ChangeCommand objects are stored and tracked. It covers saving them, listing those
 * to execute for a user, recording each command's execution outcome, resetting failed ones for a
 * user and deleting them by envelope ids.
 */
using ZentaNor.SyncClient.Common.DAL;
using ZentaNor.SyncClient.Common.DAL.Models;
using System.Collections.Generic;

namespace ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity
{
    public interface IChangeCommandsManager
    {
        void SaveChangeCommands(IEnumerable<ChangeCommand> changeCommands);

        /// <summary>
        /// Same as the overload above, but the caller supplies the INdSyncStorage to save into.
        /// </summary>
        void SaveChangeCommands(IEnumerable<ChangeCommand> changeCommands, INdSyncStorage ndSyncStorage);

        List<ChangeCommand> GetChangeCommandsToExecute(string userId);

        void ProcessExecutedChangeCommand(ChangeCommand changeCommand, bool isExecutedSuccessfully);

        void ResetFailedCommands(string userId);

        void DeleteChangeCommands(ICollection<string> changeCommandEnvelopeIds, string userId);
    }
}
