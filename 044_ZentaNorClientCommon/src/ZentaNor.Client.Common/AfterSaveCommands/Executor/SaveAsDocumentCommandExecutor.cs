/*
 * Performs a save-as of an open document to a new file name and format, then may close the
 * original. Operation finds the source document by its initial file name and asks the save
 * processes manager to write it with the requested format and bookmark type. When the document
 * reports that it should be closed after the save-as, the echoing adapter processes its closure.
 * For export formats, an independent process lock on the target file is held around the save and
 * released in a finally block.
 */
using Microsoft.Practices.EnterpriseLibrary.ExceptionHandling;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Common.AfterSaveCommands.Executor
{
    public class SaveAsDocumentCommandExecutor : BaseCommandExecutor<SaveAsDocumentCommand>
    {
        public SaveAsDocumentCommandExecutor(SaveAsDocumentCommand commandModel, CommandExecutorHelper executorHelper)
            : base(commandModel, executorHelper)
        {
        }

        public override void BuildUp(IInjectionContainer container)
        {
            OfficeApplication = container.Resolve<IMultiDocumentApplication>();
            Adapter = container.Resolve<IEchoingServiceAdapter>();
            DocumentSaveProcessesManager = container.Resolve<IDocumentSaveProcessesManager>();
            base.BuildUp(container);
        }

        public IMultiDocumentApplication OfficeApplication { get; set; }
        public IEchoingServiceAdapter Adapter { get; set; }
        public IDocumentSaveProcessesManager DocumentSaveProcessesManager { get; set; }

        protected override bool Operation()
        {
            // Records whether this call took the lock, so the finally block releases only a lock
            // it acquired, including when the save throws.
            bool processLockStarted = false;
            try
            {                
                var sourceOfficeDocument = OfficeApplication.GetDocument(CommandModel.InitialFileName);
                if (sourceOfficeDocument != null && CommandModel.SaveFormat.IsExport)
                {
                    Adapter.UpdateIndependentProcessLocker(CommandModel.SaveFileName, true);
                    processLockStarted = true;
                }                

                DocumentSaveProcessesManager.ExecuteSaveAsOperation(sourceOfficeDocument, CommandModel.SaveFileName, CommandModel.SaveFormat, CommandModel.BookmarksType);

                if (sourceOfficeDocument.CheckIfShouldBeClosedAfterSaveAs(CommandModel.InitialFileName, CommandModel.SaveFileName))
                {
                    // Closure is requested for the initial file name, the document as it was
                    // before the save-as, not for the new file.
                    Adapter.ProcessDocumentClosure(CommandModel.InitialFileName, false, true, false, false, false, null, false, false);
                }
                
                return true;
            }
            finally
            {
                if (processLockStarted)
                {
                    Adapter.UpdateIndependentProcessLocker(CommandModel.SaveFileName, false);
                }                
            }            
        }
    }
}
