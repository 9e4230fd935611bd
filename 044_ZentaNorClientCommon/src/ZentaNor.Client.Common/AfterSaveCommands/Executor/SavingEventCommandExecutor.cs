/*
 * Binds the generic event executor to saving-event commands, so executing one pushes a
 * DocumentSavingMessage for the matching open document.
 */
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Models.Messages;

namespace ZentaNor.Client.Common.AfterSaveCommands.Executor
{
    public class SavingEventCommandExecutor : EventCommandExecutor<SavingEventCommand, DocumentSavingMessage>
    {
        public SavingEventCommandExecutor(SavingEventCommand commandModel, CommandExecutorHelper executorHelper)
            : base(commandModel, executorHelper)
        {
        }
    }
}
