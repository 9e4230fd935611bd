/*
 * Shows an informational message that another user has updated a document. BuildUp resolves the
 * message provider. Operation makes a single ShowInformation call with the resource text filled
 * in, and always reports success.
 */
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Properties;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Common.AfterSaveCommands.Executor
{
    public class ShowUnofficialCreatedCommandExecutor : BaseCommandExecutor<ShowUnofficialCreatedCommand>
    {
        public ShowUnofficialCreatedCommandExecutor(ShowUnofficialCreatedCommand commandModel,
            CommandExecutorHelper executorHelper)
            : base(commandModel, executorHelper)
        {
        }

        public IMessageProvider MessageProvider { get; set; }

        public override void BuildUp(IInjectionContainer container)
        {
            MessageProvider = container.Resolve<IMessageProvider>();
            base.BuildUp(container);
        }

        protected override bool Operation()
        {
            // The command's FileName fills the placeholder in the AnotherUserHasUpdatedDocument
            // resource string.
            MessageProvider.ShowInformation(
                string.Format(Resources.AnotherUserHasUpdatedDocument, CommandModel.FileName), true);

            return true;
        }
    }
}
