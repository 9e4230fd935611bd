/*
 * Saves an already open document in place. BuildUp resolves the multi-document application and the
 * save processes manager. Operation looks the document up by the command's full file name and
 * hands it to ExecuteSaveOperation.
 */
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Common.AfterSaveCommands.Executor
{
    public class SaveDocumentCommandExecutor : BaseCommandExecutor<SaveDocumentCommand>
    {
        public SaveDocumentCommandExecutor(SaveDocumentCommand commandModel, CommandExecutorHelper executorHelper)
            : base(commandModel, executorHelper)
        {
        }

        public override void BuildUp(IInjectionContainer container)
        {
            OfficeAppication = container.Resolve<IMultiDocumentApplication>();
            DocumentSaveProcessesManager = container.Resolve<IDocumentSaveProcessesManager>();
            base.BuildUp(container);
        }

        public IMultiDocumentApplication OfficeAppication { get; set; }
        public IDocumentSaveProcessesManager DocumentSaveProcessesManager { get; set; }

        protected override bool Operation()
        {
            // The looked-up document goes to the manager exactly as returned, without the
            // not-found check the event executors make; true is returned once the save call
            // returns.
            var document = OfficeAppication.GetDocument(CommandModel.FullFileName);
            DocumentSaveProcessesManager.ExecuteSaveOperation(document);

            return true;
        }
    }
}
