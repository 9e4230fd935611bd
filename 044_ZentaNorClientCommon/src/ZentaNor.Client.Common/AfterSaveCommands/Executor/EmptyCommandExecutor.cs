/*
 * Executor whose Operation does nothing and always succeeds, so Execute simply continues to the
 * command's OnSuccess follow-up when one is set.
 */
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Common.AfterSaveCommands.Executor
{
    /// <summary>
    /// The is an empty executor, which does nothing.
    /// </summary>
    public class EmptyCommandExecutor:BaseCommandExecutor<BaseAfterSaveCommand>
    {
        public EmptyCommandExecutor(BaseAfterSaveCommand commandModel, CommandExecutorHelper executorHelper) : base(commandModel, executorHelper)
        {
        }

        protected override bool Operation()
        {
            return true;
        }
    }
}
