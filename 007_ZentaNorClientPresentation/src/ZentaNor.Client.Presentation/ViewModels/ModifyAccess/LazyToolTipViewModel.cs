using System;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels.ModifyAccess
{
    /// <summary>
    /// A tool tip whose text is worked out (often from the server) only when it is first shown.
    /// </summary>
    public class LazyToolTipViewModel : ReactiveObject
    {
        private readonly IExceptionLogger exceptionLogger;
        private Lazy<string> toolTip = new Lazy<string>(() => null);

        public LazyToolTipViewModel(IExceptionLogger exceptionLogger)
        {
            this.exceptionLogger = exceptionLogger;
        }

        public void Initialize(Func<string> getToolTip)
        {
            toolTip = new Lazy<string>(() => exceptionLogger.Process(getToolTip, () => null));
            this.RaisePropertyChanged(nameof(ToolTip));
        }

        public string ToolTip => toolTip.Value;
    }
}
