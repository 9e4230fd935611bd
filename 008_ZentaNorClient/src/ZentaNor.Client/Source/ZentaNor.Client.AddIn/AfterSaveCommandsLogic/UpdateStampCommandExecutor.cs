/*
 * Runs after a save to refresh the stamp of the saved document in the open Office application,
 * using stamp data that the metadata aggregator builds from the document's echo info.
 */
using System;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.AfterSaveCommands.Executor;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.AddIn.AfterSaveCommandsLogic
{
	public class UpdateStampCommandExecutor : BaseCommandExecutor<UpdateStampCommand>
	{
		public IMultiDocumentApplication OfficeAppication { get; set; }

		public INdMetadataAggregator MetadataAggregator { get; set; }

		public UpdateStampCommandExecutor( UpdateStampCommand commandModel, CommandExecutorHelper executorHelper ) : base( commandModel, executorHelper )
		{
		}

		/// <summary>
		/// Both dependencies are resolved from the container before the base build-up.
		/// </summary>
		public override void BuildUp( IInjectionContainer container )
		{
			OfficeAppication = container.Resolve<IMultiDocumentApplication>();
			MetadataAggregator = container.Resolve<INdMetadataAggregator>();
			base.BuildUp( container );
		}

		protected override bool Operation()
		{
			try
			{
				var data = CommandModel.DocumentEchoInfo;
				// The command's full file name, when set, takes precedence over the echo info's
				// local file name.
				var officeDocument = (IOfficeDocument)OfficeAppication.GetDocument( CommandModel.FullFileName ?? data.LocalFileName );
				// No open document, or a read-only one without ForceUpdateReadOnlyDocument, skips
				// the stamp but still reports success.
				if( officeDocument is null || ( officeDocument.IsReadOnly && !CommandModel.ForceUpdateReadOnlyDocument ) )
				{
					return true;
				}

				officeDocument.SetStamp( MetadataAggregator.GetStamp( data ) );
			}
			catch( Exception ex )
			{
				ExceptionLogger.Log( ex, true, false );
			}

			// Operation answers true on every path, so a stamp failure is only logged.
			return true;
		}
	}
}
