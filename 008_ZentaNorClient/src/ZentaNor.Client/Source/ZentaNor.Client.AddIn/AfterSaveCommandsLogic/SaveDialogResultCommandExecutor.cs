/*
 * Publishes the outcome of the save dialog. Operation copies the command model's dialog result and
 * file name into a SaveDialogResultEventArgs and pushes it onto the shared IEventStream. BuildUp
 * must run first, since it fills GlobalEvents.
 */
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.AfterSaveCommands.Executor;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.COM.Models;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.AddIn.AfterSaveCommandsLogic
{
	internal class SaveDialogResultCommandExecutor : BaseCommandExecutor<SaveDialogResultCommand>
	{
		public IEventStream GlobalEvents { get; set; }

		public SaveDialogResultCommandExecutor( SaveDialogResultCommand commandModel, CommandExecutorHelper executorHelper ) : base( commandModel, executorHelper )
		{
		}

		public override void BuildUp( IInjectionContainer container )
		{
			GlobalEvents = container.Resolve<IEventStream>();
			base.BuildUp( container );
		}


		protected override bool Operation()
		{
			// The dialog result is sent as an int, and the step reports success whenever Push
			// returns without throwing.
			GlobalEvents.Push( new SaveDialogResultEventArgs()
			{
					Result = ( int ) CommandModel.SaveDialogDialogResult,
					FileName = CommandModel.FileName
			} );

			return true;
		}
	}
}
