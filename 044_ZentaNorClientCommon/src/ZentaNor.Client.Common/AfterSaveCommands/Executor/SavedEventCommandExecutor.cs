/*
 * Binds the generic event executor to saved-event commands, so executing one pushes a
 * DocumentSavedMessage for the matching open document.
 */
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Models.Messages;

namespace ZentaNor.Client.Common.AfterSaveCommands.Executor
{
    public class SavedEventCommandExecutor : EventCommandExecutor<SavedEventCommand, DocumentSavedMessage>
    {
        public SavedEventCommandExecutor(SavedEventCommand commandModel, CommandExecutorHelper executorHelper)
            : base(commandModel, executorHelper)
        {
        }
    }
}
