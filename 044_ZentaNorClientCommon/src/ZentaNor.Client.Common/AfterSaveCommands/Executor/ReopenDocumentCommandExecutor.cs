/*
 * Runs a reopen-after-save step by passing the command's stored full file name to Process.Start,
 * and reports success whenever that call does not throw.
 */
using System.Diagnostics;

using ZentaNor.Client.Common.AfterSaveCommands.Model;

namespace ZentaNor.Client.Common.AfterSaveCommands.Executor
{
    public class ReopenDocumentCommandExecutor : BaseCommandExecutor<ReopenDocumentCommand>
    {
        public ReopenDocumentCommandExecutor(
            ReopenDocumentCommand commandModel,
            CommandExecutorHelper executorHelper) : base(commandModel, executorHelper)
        {
        }

        protected override bool Operation()
        {
            Process.Start(CommandModel.FullFileName);

            return true;
        }
    }
}
