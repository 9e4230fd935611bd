/*
 * Closes the open document whose path matches the command's FullFileName, using the multi-document
 * application that BuildUp resolves from the container.
 */
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Common.AfterSaveCommands.Executor
{
    /// <summary>
    /// This command closes a document.
    /// </summary>
    public class CloseDocumentCommandExecutor:BaseCommandExecutor<CloseDocumentCommand>
    {
        public CloseDocumentCommandExecutor(CloseDocumentCommand commandModel, CommandExecutorHelper executorHelper)
			: base(commandModel, executorHelper)
        {
        }

        /// <summary>
        /// OfficeAppication must be resolved here before Execute, because Operation uses it without
        /// a check.
        /// </summary>
        public override void BuildUp(IInjectionContainer container)
        {
            OfficeAppication = container.Resolve<IMultiDocumentApplication>();
            base.BuildUp(container);
        }

        public IMultiDocumentApplication OfficeAppication { get; set; }

        protected override bool Operation()
        {
            // When no open document matches, nothing is closed and the operation still reports
            // success, so OnSuccess runs either way.
            OfficeAppication.GetDocument(CommandModel.FullFileName)
                .NullCheck(d => d.Close());
            return true;
        }
    }
}
