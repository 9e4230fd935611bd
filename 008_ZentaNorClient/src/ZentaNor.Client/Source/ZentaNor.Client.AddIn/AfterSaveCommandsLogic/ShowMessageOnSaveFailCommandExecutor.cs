/*
 * Shows the save-failure status held by a ShowMessageOnSaveFailCommand as an error through
 * IMessageProvider. BuildUp resolves the provider from the container and must run before Operation
 * uses it.
 */
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.AfterSaveCommands.Executor;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.AddIn.AfterSaveCommandsLogic
{
	public class ShowMessageOnSaveFailCommandExecutor : BaseCommandExecutor<ShowMessageOnSaveFailCommand>
	{
		public IMessageProvider MessageProvider { get; set; }

		public ShowMessageOnSaveFailCommandExecutor( ShowMessageOnSaveFailCommand commandModel, CommandExecutorHelper executorHelper ) : base( commandModel, executorHelper )
		{
		}

		public override void BuildUp( IInjectionContainer container )
		{
			MessageProvider = container.Resolve<IMessageProvider>();
			base.BuildUp( container );
		}

		protected override bool Operation()
		{
			MessageProvider.ShowError( CommandModel.StatusModel );

			// Success is returned once ShowError returns; displaying a failure does not fail this
			// step.
			return true;
		}
	}
}
