/*
 * Report-a-problem dialog with two actions: open the support link or open the local log folder.
 * Each starts a process through the process helper, passing the exception logger to
 * OnExecuteCompletedSafe, and either command then closes the dialog.
 */
using System;
using System.IO;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;
using ZentaNor.SyncClient.Common.Infrastructure.Syncing;
using ReactiveUI;
using static ZentaNor.Client.Presentation.Tools.ObservableExtensions;

namespace ZentaNor.SyncClient.ViewModels
{
    public class SyncReportProblemViewModel : DialogReactiveObject
    {
        private readonly INdSyncProcessesHelper processesHelper;
        private readonly ILoggingSettings loggingSettings;
        private readonly INdLinkProvider ndLinkProvider;

        public SyncReportProblemViewModel(INdSyncProcessesHelper processesHelper, 
            ILoggingSettings loggingSettings,
            ISynchronizationManager synchronizationManager,
            INdLinkProvider ndLinkProvider,
            IExceptionLogger exceptionLogger)
        {
            this.processesHelper = processesHelper;
            this.loggingSettings = loggingSettings;
            this.ndLinkProvider = ndLinkProvider;

            // Observable.Return captures connectivity once, at construction, so the support
            // command stays enabled or disabled for the dialog's lifetime.
            GoToSupportCommand = ReactiveCommand.Create(Observable.Return(!synchronizationManager.IsInternetConnectionAbsent))
                .OnExecuteCompletedSafe(_ => GoToSupport(), exceptionLogger);

            ViewLogsCommand = ReactiveCommand.Create()
                .OnExecuteCompletedSafe(_ => ViewLogs(), exceptionLogger);

            // Either command closes the dialog after its action runs.
            Observable.Merge(GoToSupportCommand, ViewLogsCommand)
                .Subscribe(_ => CloseDialogCommand.Execute(null));
        }

        public ReactiveCommand<object> GoToSupportCommand { get; set; }
        public ReactiveCommand<object> ViewLogsCommand { get; set; }

        private void ViewLogs()
        {
            // The log folder is LogFolderName under the user's LocalApplicationData; the process
            // helper receives it as a path.
            var sharedLogsPath =
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), loggingSettings.LogFolderName);

            processesHelper.StartProcess(sharedLogsPath);
        }

        private void GoToSupport()
        {
            // Starts a process with the link string from the provider's GetGoToSupportLink
            // property.
            processesHelper.StartProcess(ndLinkProvider.GetGoToSupportLink);
        }
    }
}
