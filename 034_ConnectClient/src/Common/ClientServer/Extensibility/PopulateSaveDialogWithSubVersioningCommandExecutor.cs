/*
 * Delivers a precomputed save-with-sub-versioning outcome from the command model: it fills the
 * caller's result holder, then, when RaiseEvent is set, raises the sub-versioning callback
 * asynchronously with the same values. It does no document work of its own and returns true.
 */
namespace ZentaNor.Client.Extensibility
{
    using ZentaNor.Client.Common.AfterSaveCommands;
    using ZentaNor.Client.Common.AfterSaveCommands.Executor;
    using ZentaNor.Client.Common.Contracts;
    using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
    using ZentaNor.Client.Common.Helpers;
    using ZentaNor.Client.COM.Interfaces;
    using ZentaNor.Client.COM.Models;

    public class PopulateSaveDialogWithSubVersioningCommandExecutor : BaseCommandExecutor<PopulateSaveDialogWithSubVersioningCommand>
    {
        private readonly AsyncEventHelper asyncEventHelper;

        public PopulateSaveDialogWithSubVersioningCommandExecutor(PopulateSaveDialogWithSubVersioningCommand commandModel, CommandExecutorHelper executorHelper, AsyncEventHelper asyncEventHelper) : base(commandModel, executorHelper)
        {
            this.asyncEventHelper = asyncEventHelper;
        }

        protected override bool Operation()
        {
            var cmd = CommandModel;

            // The holder receives the same result, file names and document info that the event
            // argument below is built from.
            cmd.SaveWithSubVersioningResult.NullCheck(i => i.InitializeResult(cmd.Result, cmd.OriginalFileName, cmd.SavedFileName, cmd.DocumentInfo));

            if (cmd.RaiseEvent)
            {
                // The guard leaves the null check on the callback to AsyncEventHelper, and the
                // event sender is this executor rather than a sender taken from the model.
                asyncEventHelper.RaiseAsyncEvent(() => cmd.SaveWithSubVersioningCallBack != null, () => cmd.SaveWithSubVersioningCallBack.Invoke(this, new SaveWithSubVersioningEventArg(cmd.Result, cmd.OriginalFileName, cmd.SavedFileName, cmd.DocumentInfo)));
            }

            return true;
        }
    }
}
