/*
 * Deletes one version of a document through the service adapter that BuildUp resolves. The command
 * supplies the id, the version, the local file name and the previous official version.
 */
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Common.AfterSaveCommands.Executor
{
    /// <summary>
    /// This command deletes a version of a document.
    /// </summary>
    public class DeleteVersionCommandExecutor:BaseCommandExecutor<DeleteVersionCommand>
    {
        public DeleteVersionCommandExecutor(DeleteVersionCommand commandModel, CommandExecutorHelper executorHelper) : base(commandModel, executorHelper)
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
            // All four command values are passed through unchanged. Any failure must surface as an
            // exception for the base Execute to run OnFail.
            Adapter.DeleteDocumentVersion(CommandModel.Id, CommandModel.Version, CommandModel.LocalFileName, CommandModel.PreviousOfficialVersion);
			return true;
        }
    }
}
