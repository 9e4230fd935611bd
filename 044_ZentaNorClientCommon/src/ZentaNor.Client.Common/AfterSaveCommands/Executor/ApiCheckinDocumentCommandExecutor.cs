/*
 * Finishes a check-in after a save: it closes the document's local echo copy through the adapter,
 * marks the command's save result as successful and then notifies listeners. The save callback is
 * raised asynchronously only when the command asks for an event. An import callback, if set, gets
 * an Ok import result that is also added to the command's result collection. Operation returns
 * true whenever it completes.
 */
using Microsoft.Practices.Unity;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Common.Interfaces;

namespace ZentaNor.Client.Common.AfterSaveCommands.Executor
{
    public class ApiCheckinDocumentCommandExecutor : BaseCommandExecutor<ApiCheckinDocumentCommand>
    {
        private readonly AsyncEventHelper asyncEventHelper;

        public ApiCheckinDocumentCommandExecutor(ApiCheckinDocumentCommand commandModel, CommandExecutorHelper executorHelper,
            AsyncEventHelper asyncEventHelper)
            : base(commandModel, executorHelper)
        {
            this.asyncEventHelper = asyncEventHelper;
        }

        /// <summary>
        /// Unity fills these properties after construction, so they are still null inside the
        /// constructor.
        /// </summary>
        [Dependency]
        public IEchoingServiceAdapter Adapter { get; set; }

        [Dependency]
        public IExceptionLogger ExceptionLogger { get; set; }

        protected override bool Operation()
        {
            var cmd = CommandModel;
            Adapter.ProcessDocumentClosure(CommandModel.DocumentEchoInfo.LocalFileName, false);
            cmd.SaveDocumentResult.NullCheck(i => i.InitializeResult(ExtensibilityResult.Ok, cmd.OriginalFileName,
                cmd.DocumentEchoInfo.LocalFileName, cmd.DocumentEchoInfo.ToExtensibilityDocumentInfo()));
            if (cmd.RaiseEvent)
            {
                // The SaveCallBack null test is passed to the helper as its condition lambda
                // rather than checked here.
                asyncEventHelper.RaiseAsyncEvent(() => cmd.SaveCallBack != null, () =>
                    cmd.SaveCallBack.Invoke(this,
                        new SaveEventArg(ExtensibilityResult.Ok, cmd.OriginalFileName, cmd.DocumentEchoInfo.LocalFileName,
                            cmd.DocumentEchoInfo.ToExtensibilityDocumentInfo())));
            }
            if (cmd.ImportCallBack != null)
            {
                var importResult = new ImportDocumentResult(ExtensibilityResult.Ok, cmd.DocumentEchoInfo.LocalFileName, cmd.ImportRequest);
                // The result is added before the event is raised, so the collection already holds
                // it when the callback runs.
                cmd.ImportResultsCollection.Add(importResult);
                asyncEventHelper.RaiseAsyncEvent(() => true, () => cmd.ImportCallBack.Invoke(this, new DocumentImportedEventArg(importResult)));
            }
            return true;
        }
    }
}
