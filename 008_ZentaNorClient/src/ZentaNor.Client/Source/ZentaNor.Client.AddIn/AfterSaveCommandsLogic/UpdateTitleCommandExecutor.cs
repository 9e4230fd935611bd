/*
 * Sets the title of an open Office document after a save, using the document name, the local
 * file's extension, the identifier and the version label. The document is found by its local file
 * name in the IMultiDocumentApplication resolved in BuildUp.
 */
using System;
using System.IO;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.AfterSaveCommands.Executor;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.AddIn.AfterSaveCommandsLogic
{
	public class UpdateTitleCommandExecutor : BaseCommandExecutor<UpdateTitleCommand>
	{
		public IMultiDocumentApplication OfficeAppication { get; set; }

		public UpdateTitleCommandExecutor( UpdateTitleCommand commandModel, CommandExecutorHelper executorHelper ) : base( commandModel, executorHelper )
		{
		}

		public override void BuildUp( IInjectionContainer container )
		{
			OfficeAppication = container.Resolve<IMultiDocumentApplication>();
			base.BuildUp( container );
		}

		protected override bool Operation()
		{
			try
			{
				var data = CommandModel.DocumentEchoInfo;
				var officeDocument = (IOfficeDocument)OfficeAppication.GetDocument( data.LocalFileName );
				if( officeDocument is null )
				{
					return true;
				}

				// A non-null command name overrides the echo name, e.g. "Report" with local file
				// "a.docx" gives "Report.docx".
				var documentName = CommandModel.DocumentName ?? data.NdDocumentEchoInfo.Name;
				var extension = Path.GetExtension( data.LocalFileName );
				officeDocument.SetTitle( documentName + extension, data.NdDocumentEchoInfo.Identifier, data.VersionLabel );
			}
			catch( Exception ex )
			{
				// Errors, including a failed cast, are only logged, and true is still returned.
				ExceptionLogger.Log( ex, true, false );
			}

			return true;
		}
	}
}
