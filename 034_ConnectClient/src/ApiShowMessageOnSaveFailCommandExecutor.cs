/*
 * Runs a show-message-on-save-fail command. BuildUp resolves a message provider from the injection
 * container, and Operation shows the command's status model as an error against the command's
 * parent window handle.
 */
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.AfterSaveCommands.Executor;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.IoC.Interfaces;
namespace ZentaNor.Client.Extensibility
{
	public class ApiShowMessageOnSaveFailCommandExecutor : BaseCommandExecutor<ShowMessageOnSaveFailCommand>
	{
		public ApiShowMessageOnSaveFailCommandExecutor(ShowMessageOnSaveFailCommand commandModel, CommandExecutorHelper executorHelper) : base(commandModel, executorHelper)
		{
		}
		public IMessageProvider MessageProvider
		{
			get;
			set;
		}
		public override void BuildUp(IInjectionContainer container)
		{
			// BuildUp must run before Operation, or MessageProvider stays null unless a caller
			// sets it directly.
			MessageProvider = container.Resolve<IMessageProvider>();
			base.BuildUp(container);
		}
		protected override bool Operation()
		{
			MessageProvider.ShowError(base.CommandModel.StatusModel, base.CommandModel.ParentWindowHandle);
			return true;
		}
	}
}
