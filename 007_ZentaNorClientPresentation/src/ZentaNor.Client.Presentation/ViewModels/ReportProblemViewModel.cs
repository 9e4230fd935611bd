using System.IO;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.Tools;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The "report a problem" window: shows where the client writes its logs and opens that folder, so that the logs can
    /// be sent to support with the description of the problem.
    /// </summary>
    public class ReportProblemViewModel : DialogReactiveObject
    {
        public ReportProblemViewModel(IProcessesHelper processesHelper, IExceptionLogger exceptionLogger)
        {
            OpenLogFolderCommand = ReactiveCommand.Create(this.WhenAnyValue(viewModel => viewModel.LoggingSettings, settings => !string.IsNullOrEmpty(settings?.LogFolderName)))
                .OnExecuteCompletedSafe(_ =>
                {
                    Directory.CreateDirectory(LogFolderPath);
                    processesHelper.StartProcess(LogFolderPath);
                }, exceptionLogger);
            CloseCommand = ReactiveCommand.Create()
                .OnExecuteCompletedSafe(_ => CloseDialogCommand?.Execute(true), exceptionLogger);
        }

        private ILoggingSettings loggingSettings;

        /// <summary>Gets or sets the logging settings (set by the host's container when the view model is made).</summary>
        public ILoggingSettings LoggingSettings
        {
            get { return loggingSettings; }
            set
            {
                this.RaiseAndSetIfChanged(ref loggingSettings, value);
                this.RaisePropertyChanged(nameof(LogFolderPath));
            }
        }

        public string LogFolderPath => LoggingSettings?.LogFolderName;

        public string ProblemDescription { get; set; }

        public IReactiveCommand<object> OpenLogFolderCommand { get; }

        public IReactiveCommand<object> CloseCommand { get; }
    }
}
