/*
 * Backs a message dialog that can also open a problem-report dialog. The message text is assigned
 * from outside, and the report command resolves a report view model from the injected container
 * and hands it to the dialog factory to show.
 */
using System.Windows.Input;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Presentation.Views;
using ZentaNor.IoC.Interfaces;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class MessageBoxWithReportWindowViewModel : DialogReactiveObject
    {
        private readonly IDialogFactory dialogFactory;
        private readonly IInjectionContainer container;

        public MessageBoxWithReportWindowViewModel(IDialogFactory dialogFactory, IInjectionContainer container)
        {
            this.dialogFactory = dialogFactory;
            this.container = container;

            // The report view model is resolved each time the command runs, not once at
            // construction.
            ReportProblemCommand = ReactiveCommandHelper.CreateSyncCommand(_ => ReportProblem());
        }

        private void ReportProblem()
        {
            var problemViewModel = container.Resolve<ReportProblemViewModel>();
            dialogFactory.ShowDialog<ReportProblemWindow>(problemViewModel, true);
        }

        /// <summary>
        /// The plain setter raises no change notification, so assign the text before the view reads
        /// it.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets the command that opens the report problem dialog.
        /// </summary>
        public ICommand ReportProblemCommand { get; private set; }
    }
}
