/*
 * Turns a save-dialog-result command into an event. When the base executor runs Operation, it
 * pushes the command's dialog result, cast to int, and its file name onto the injected global
 * event stream, then reports success.
 */
using Microsoft.Practices.Unity;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.AfterSaveCommands.Executor;
using ZentaNor.Client.Common.AfterSaveCommands.Model;
using ZentaNor.Client.COM.Models;
using System.Reactive;

namespace ZentaNor.Client.AddIn.AfterSaveCommandsLogic
{
    internal class SaveDilalogResultCommandExecutor : BaseCommandExecutor<SaveDialogResultCommand>
    {
        public SaveDilalogResultCommandExecutor(SaveDialogResultCommand commandModel, CommandExecutorHelper executorHelper) : base(commandModel, executorHelper)
        {
        }

        protected override bool Operation()
        {
            GlobalEvents.Push(new SaveDialogResultEventArgs() { Result = (int)CommandModel.SaveDialogDialogResult, FileName = CommandModel.FileName});
            return true;
        }

        /// <summary>
        /// Unity sets this by property injection after construction, so the executor must be
        /// resolved through the container before Operation runs, or Push is called on null.
        /// </summary>
        [Dependency]
        public IEventStream GlobalEvents { get; set; }
    }
}
