/*
 * Uploads a locally saved file through the echoing service adapter. BuildUp resolves the adapter.
 * Operation copies the command's file name and upload options one-to-one into
 * SaveDocumentParameters, passes them to SaveDocument, and returns true once that call returns.
 */
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Common.AfterSaveCommands.Executor
{
    public class UploadDocumentCommandExecutor : BaseCommandExecutor<UploadDocumentCommand>
    {
        public IEchoingServiceAdapter Adapter { get; set; }
        
        public UploadDocumentCommandExecutor(UploadDocumentCommand commandModel, CommandExecutorHelper executorHelper)
            : base(commandModel, executorHelper)
        {
        }

        public override void BuildUp(IInjectionContainer container)
        {
            Adapter = container.Resolve<IEchoingServiceAdapter>();
            base.BuildUp(container);
        }

        protected override bool Operation()
        {
            // Only these seven members are set, so any other SaveDocumentParameters members keep
            // their defaults; LocalFileName is taken from the command's FullFileName.
            Adapter.SaveDocument(new SaveDocumentParameters
            {
                LocalFileName = CommandModel.FullFileName,
                AddToRecent = CommandModel.AddToRecent,
                LogOverwriteAction = CommandModel.LogOverwriteAction,
                OriginalDocumentName = CommandModel.OriginalDocumentName,
                DeleteIfFailed = CommandModel.DeleteIfFailed,
                PreviousOfficialVersion = CommandModel.PreviousOfficialVersion,
                SetOfficial = CommandModel.SetOfficial
            });

            return true;
        }
    }
}
