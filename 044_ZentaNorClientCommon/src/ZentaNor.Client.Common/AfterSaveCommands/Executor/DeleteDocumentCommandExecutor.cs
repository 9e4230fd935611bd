/*
 * Deletes the document with the command's Id through the service adapter that BuildUp resolves.
 */
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Common.AfterSaveCommands.Executor
{
    public class DeleteDocumentCommandExecutor:BaseCommandExecutor<DeleteDocumentCommand>
    {
        public DeleteDocumentCommandExecutor(DeleteDocumentCommand commandModel, CommandExecutorHelper executorHelper) : base(commandModel, executorHelper)
        {
        }

        public override void BuildUp(IInjectionContainer container)
        {
            Adapter = container.Resolve<IEchoingServiceAdapter>();
			base.BuildUp(container);
        }

        public IEchoingServiceAdapter Adapter { get; set; }

        protected override bool Operation()
        {
            // Success is reported unconditionally. A failure reaches OnFail only if DeleteDocument
            // throws, which the base Execute catches and logs.
            Adapter.DeleteDocument(CommandModel.Id);
            return true;
        }
    }
}
