#region using

using System;
using System.Windows;
using DecoratorAddin.Decorators;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Helpers;
using ZentaNor.Client.COM.Infrastructure;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Helpers;
using ZentaNor.Client.Extensibility.Helpers;
using ZentaNor.Client.Presentation.Properties;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.Decorators.Contract;
using ZentaNor.Decorators.Contract.DecoratorFactories;
using ZentaNor.IoC.Interfaces;

#endregion

namespace ZentaNor.Client.Extensibility
{
    /// <summary>
    /// Represents a proxy for Document Backup Usage Optonsd dialog which shows when unable to open or edit a document.
    /// </summary>
    public class DocumentBackupDialogProxy : Common.Contracts.AutorizationContextBase, IDocumentBackupDialogProxy
    {
        /// <summary>
        /// Resolved on first journal call and shared by every instance of this proxy.
        /// </summary>
        private static readonly Lazy<IExtensibilityJournalDecorator> IExtensibilityJournalDecorator =
            new Lazy<IExtensibilityJournalDecorator>(ExtensibilityFactory.GetDecorator<IExtensibilityJournalDecorator>);

        private readonly AsyncEventHelper asyncEventHelper;
        private readonly IExceptionLogger exceptionLogger;
        private readonly IExtensibilityDialogFactory dialogFactory;
        private readonly IInjectionContainer injectionContainer;
        private readonly ITaskFactoryHelper taskFactoryHelper;
        /// <summary>
        /// Null before the first Show call.
        /// </summary>
        private IDocumentBackupDialogResult dialogResult;

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ZentaNor.Client.Extensibility.DocumentBackupDialogProxy"/> class.
        /// </summary>
        /// <param name="asyncEventHelper">The AsyncEventHelper instance</param>
        /// <param name="taskFactoryHelper">The task factory helper.</param>
        /// <param name="injectionContainer">The container to resolve dependencies of services</param>
        /// <param name="exceptionLogger">The exception logger.</param>
        /// <param name="dialogFactory">The dialog factory.</param>
        /// <param name="offlineModeManager">The is offline mode.</param>
        // ReSharper disable once TooManyDependencies
        public DocumentBackupDialogProxy(AsyncEventHelper asyncEventHelper, ITaskFactoryHelper taskFactoryHelper,
                                         IInjectionContainer injectionContainer, IExceptionLogger exceptionLogger,
                                         IExtensibilityDialogFactory dialogFactory, IOfflineModeManager offlineModeManager) : base(offlineModeManager)
        {
            this.asyncEventHelper = asyncEventHelper;
            this.taskFactoryHelper = taskFactoryHelper;
            this.injectionContainer = injectionContainer;
            this.exceptionLogger = exceptionLogger;
            this.dialogFactory = dialogFactory;
        }

        /// <summary>
        /// Should be raised after dialog window closing.
        /// </summary>
        public event BackupDialogResultEventHandler DocumentBackupDialogResultEvent;

        /// <summary>
        /// Returns value of the dialog result.
        /// </summary>
        /// <returns>Document Backup Usage Options dialog result.</returns>
        public IDocumentBackupDialogResult CheckResult()
        {
            return dialogResult;
        }

        /// <summary>
        /// Shows Document Backup Usage Options dialog which shows when unable to open or edit a document.
        /// </summary>
        /// <param name="backupFilePath">Backup document path.</param>
        /// <param name="documentName">Name of the open or edited document.</param>
        /// <param name="version">Number of the open or edited document version.</param>
        /// <param name="parentWindowHandle">Even this dialog is MainWindow we still need the handle so it can be passed from the API and set its owner as the MainWindow of the calling application even it looks similar</param>
        /// <param name="raiseEvent">Indicates are there needed to raise event with result from that method or return result from the method.</param>
        [JournalMethod]
        public void Show([JournalParameter(Name = "file")] string backupFilePath,
                         [JournalParameter(Name = "document name")] string documentName,
                         [JournalParameter(Name = "doc version")] int version = 0,
                         [JournalParameter(Name = "parent window")] IntPtr? parentWindowHandle = null, bool raiseEvent = true)
        {
            IExtensibilityJournalDecorator.Value.OnEntry(new CallInformation
            {
                Instance = this,
                Method = System.Reflection.MethodBase.GetCurrentMethod(),
                MethodArguments = new object[] { backupFilePath, documentName, version, parentWindowHandle, raiseEvent }
            });
            // Replaced before the task starts so CheckResult reflects this call. PopulateResult
            // fills it in on every exit path of the task.
            dialogResult = new DocumentBackupDialogResult();
            taskFactoryHelper.StartNew(() =>
            {
                // An authentication failure is reported through PopulateResult, and no dialog is
                // shown.
                if (!TryAuthenticate(operationResult => PopulateResult(operationResult, backupFilePath, raiseEvent),
                                     false, parentWindowHandle))
                {
                    return;
                }

                // The name and extension come from documentName and fall back to the backup file
                // path when documentName yields nothing. The message always names the backup file.
                var errorLogData = new NotifyStatusModel
                {
                    Name = GetDocumentName(backupFilePath, documentName),
                    Extension = GetDocumentExtension(backupFilePath, documentName),
                    Version = version,
                    Status = NotificationStatus.Error,
                    Message = string.Format(Resources.SaveFailedMessageForWEPP, System.IO.Path.GetFileName(backupFilePath)),
                    IsVersionSpecific = true,
                    BackupFileName = backupFilePath
                };


                // View model dependencies are resolved from the container on each call, not held
                // by the proxy.
                var errorMessageVM = new DocumentErrorMessageViewModel(injectionContainer.Resolve<IProcessesHelper>(),
                                                                       injectionContainer.Resolve<IExceptionLogger>(),
                                                                       injectionContainer.Resolve<ILocalFoldersAccessSettings>(),
                                                                       errorLogData);

                // Success is reported once ShowDialog returns. Nothing from the dialog's own
                // outcome goes into the result.
                dialogFactory.ShowDialog<DocumentErrorMessageWindow>(parentWindowHandle, errorMessageVM, false);

                PopulateResult(ExtensibilityResult.Success, backupFilePath, raiseEvent);
            },
                                    ex =>
                                    {
                                        // An exception anywhere in the task, including the dialog,
                                        // is logged and reported as an Exception result.
                                        exceptionLogger.Log(ex);
                                        PopulateResult(ExtensibilityResult.Exception, backupFilePath, raiseEvent);
                                    });
        }

        /// <summary>
        /// Example: documentName "Report.docx" gives "Report". A null or whitespace documentName
        /// falls back to the backup path, so "C:\b\Report.bak" also gives "Report".
        /// </summary>
        private string GetDocumentName(string backupFilePath, string documentName)
        {
            var name = System.IO.Path.GetFileNameWithoutExtension(documentName);
            if (string.IsNullOrWhiteSpace(name))
            {
                name = System.IO.Path.GetFileNameWithoutExtension(backupFilePath);
            }

            return name;
        }

        /// <summary>
        /// The extension is taken from documentName first and from backupFilePath only when that
        /// yields null or whitespace.
        /// </summary>
        private string GetDocumentExtension(string backupFilePath, string documentName)
        {
            var extension = FileNameNormalization.GetFileExtensionWithoutDot(documentName);
            if (string.IsNullOrWhiteSpace(extension))
            {
                extension = FileNameNormalization.GetFileExtensionWithoutDot(backupFilePath);
            }

            return extension;
        }

        private void PopulateResult(ExtensibilityResult result, string backupFilePath, bool raiseEvent = true)
        {
            if (raiseEvent)
            {
                // Copying the event to a local means the null check and the invocation see the
                // same handler list, even if subscribers change before the async raise runs.
                var callBack = DocumentBackupDialogResultEvent;
                var eventArg = new DocumentBackupDialogResultEventArg(result, backupFilePath);
                TraceHelper.TraceEvent(callBack, typeof(DocumentBackupDialogResultEventArg), eventArg);
                asyncEventHelper.RaiseAsyncEvent(() => callBack != null, () => callBack.Invoke(this, eventArg));
            }

            // Filled in whether or not the event was raised, so CheckResult works in both modes.
            dialogResult.NullCheck(i => i.InitializeResult(result, backupFilePath));
        }

        /// <summary>
        /// Explicit interface member that forwards to the base, so the context can be set through
        /// IDocumentBackupDialogProxy.
        /// </summary>
        void IDocumentBackupDialogProxy.SetAuthorizationContext(IAuthorizationContext context)
        {
            base.SetAuthorizationContext(context);
        }
    }
}
