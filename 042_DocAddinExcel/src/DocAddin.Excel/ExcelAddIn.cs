/*
 * Adapts the shared document add-in to Excel, mainly by changing how "send as attachment" behaves.
 * The constructor forwards nearly all its dependencies to the base class and keeps only the
 * attach-match settings for itself. SendCurrentDocumentAsAttachment starts the real send on a
 * background task and returns at once. The value it returns is taken from the
 * InterceptExcelShareAction setting.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.Contracts.Enums;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.netfx.System.Reactive;
using ZentaNor.Client.ExcelAddIn.Properties;
using ZentaNor.Client.Presentation.ViewModels;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.ExcelAddIn
{
    public class ExcelAddIn : DocumentApplicationAddInBase
    {
        /// <summary>
        /// Supplies the InterceptExcelShareAction flag, which decides whether this class handles
        /// the share request; unlike the other dependencies it is not passed to the base class.
        /// </summary>
        private readonly IAttachMatchSettings attachMatchSettings;
        
        /// <summary>
        /// All other dependencies go straight to the base constructor; only the attach-match
        /// settings are stored here.
        /// </summary>
        public ExcelAddIn(
            IOfficeApplication officeApplication,
            IEchoingServiceAdapter adapter,
            IExceptionLogger exceptionLogger,
            IMessageProvider messageProvider,
            IDialogFactory dialogFactory,
            INotificationAdapter notificationAdapter,
            IOfflineModeManager offlineModeManager,
            IEventStream globalEvents,
            CommandExecutorHelper commandExecutorHelper,
            INdFileExplorerAdapter ndAdapter,
            IProcessesHelper processHelper,
            IInternetConnectionAdapter internetConnectionAdapter,
            IInjectionContainer injectionContainer,
            IPredefinedSaveOptionsHelper predefinedAttributesHelper,
            ITaskFactoryHelper taskFactoryHelper,
            IEnvironmentHelper environmentHelperProxy,
            IDlpRuleChecker dlpRuleChecker,
            ISplunkEventsPublisher splunkEventsPublisher,
            ViewModelFactory viewModelFactory,
            IPromptIfEmptyHelper promptIfEmptyHelper,
            IDocumentSaveProcessesManager documentSaveProcessesManager,
            IFileNameValidator fileNameValidator,
            IUnsavedChangesEventsHelper unsavedChangesEventsHelper,
            IAttachMatchSettings attachMatchSettings,
            IPlatformConnectionStateProvider platformConnectionStateProvider,
            IAddInSettings addInSettings,
            IOfficeAppSettings officeAppSettings,
            ILocalFoldersAccessSettings localFoldersAccessSettings)
            : base(officeApplication, 
                   adapter, 
                   exceptionLogger, 
                   messageProvider, 
                   dialogFactory, 
                   notificationAdapter,
                   offlineModeManager,
                   globalEvents,
                   commandExecutorHelper,
                   ndAdapter,
                   processHelper,
                   internetConnectionAdapter,
                   injectionContainer,
                   predefinedAttributesHelper,
                   taskFactoryHelper,
                   environmentHelperProxy,
                   splunkEventsPublisher,
                   dlpRuleChecker,
                   viewModelFactory,
                   promptIfEmptyHelper,
                   documentSaveProcessesManager,
                   fileNameValidator,
                   unsavedChangesEventsHelper,
                   platformConnectionStateProvider,
                   addInSettings,
                   officeAppSettings,
                   localFoldersAccessSettings)
        {
            this.attachMatchSettings = attachMatchSettings;
        }

        /// <summary>
        /// Tells the shared base code which Office host it runs in.
        /// </summary>
        protected override AddInApplicationType AddInApplicationType => AddInApplicationType.Excel;

        public override bool SendCurrentDocumentAsAttachment()
        {
            // The task is started but never awaited, so the caller gets its answer before the
            // document is sent.
            Task.Run(() =>
            {
                try
                {
                    // With the flag off the task does nothing and the method returns false,
                    // leaving the share action to other handling.
                    if (attachMatchSettings.InterceptExcelShareAction)
                    {
                        // Give a second to MS Excel to turn off the file access locks.
                        Thread.Sleep(TimeSpan.FromSeconds(1));
                        
                        // The base implementation reports failure by returning false, which is
                        // turned into an error message box for the user.
                        if (!base.SendCurrentDocumentAsAttachment())
                        {
                            this.DialogFactory.ShowMessageBox(
                                Resources.FailedToShareDocument,
                                ZentaNor.Client.Common.Properties.Resources.DialogCaption, 
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Because nothing awaits the task, an exception here would otherwise go
                    // unobserved; logging is the only record of it.
                    this.ExceptionLogger.Log(ex);
                }
            });

            // The result reflects only the setting, not the outcome of the send; with the flag on,
            // true is returned even if the later send fails, and the user learns of that only from
            // the message box.
            return attachMatchSettings.InterceptExcelShareAction;
        }
    }
}
