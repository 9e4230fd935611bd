using System.Reactive.Concurrency;
using ZentaNor.Client.Common.Contracts.Interfaces;

namespace ZentaNor.Client.Presentation.ViewModels
{
    /// <summary>
    /// The version information dialog as opened from a list, whose controls carry a prefix in their automation ids.
    /// </summary>
    public class VersionInformationDialogViewModelExtended : VersionInformationDialogViewModel
    {
        public VersionInformationDialogViewModelExtended(IExceptionLogger exceptionLogger, IMessageProvider messageProvider, INdFileExplorerAdapter ndFileExplorerAdapter,
            IScheduler asyncSchedulerInstance, IKeyboardHelper keyboardHelper, ICabinetManagementAdapter cabinetManagementAdapter,
            IEchoingServiceAdapter echoingServiceAdapter, IDlpRuleChecker dlpRuleChecker)
            : base(exceptionLogger, messageProvider, ndFileExplorerAdapter, asyncSchedulerInstance, keyboardHelper, cabinetManagementAdapter, echoingServiceAdapter, dlpRuleChecker)
        {
        }

        public string AutomationIdPrefix { get; set; }

        /// <summary>Gets or sets whether the document's profile was changed through the dialog.</summary>
        public bool WereProfileAttributeChanged { get; protected set; }
    }
}
