/*
 * Drives a three-step picture walkthrough of Outlook tips in a dialog. A private CurrentIndex
 * selects an image path from a static list, and ImageSource follows it on the main thread
 * scheduler. Next, Back and Finish are enabled by the index position and either move it or close
 * the dialog. When the view closes, the adapter is told whether to show the tips again, based on
 * the do-not-show checkbox.
 */
using System.Collections.Generic;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.Client.Common.Interfaces;
using ReactiveUI;
using IExceptionLogger = ZentaNor.Client.Common.Contracts.Interfaces.IExceptionLogger;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class OutlookInstructionTipsViewModel : DialogReactiveObject
    {
        private readonly static List<string> instractionTipsSources = new List<string>()
        {
            "/ZentaNor;component/Images/InstructionTips/OutlookStep1.jpg",
            "/ZentaNor;component/Images/InstructionTips/OutlookStep2.png",
            "/ZentaNor;component/Images/InstructionTips/OutlookStep3.jpg"
        };
        private int currentIndex;
        private bool isCheckedDoNotShowTips;
        private readonly ObservableAsPropertyHelper<string> imageSourceOAPH;

        public OutlookInstructionTipsViewModel(IEchoingServiceAdapter echoingServiceAdapter, IExceptionLogger exceptionLogger)
        {
            // The checkbox starts checked, so closing without touching it stops the tips from
            // showing again.
            isCheckedDoNotShowTips = true;

            var lastIndex = instractionTipsSources.Count - 1;

            // With three images, lastIndex is 2: Next is enabled at 0 and 1, Back at 1 and 2, and
            // Finish only at 2.
            Next = this.WhenAnyValue(vm => vm.CurrentIndex, idx => idx < lastIndex).ToCommand()
                .OnExecuteCompleted(_ => { CurrentIndex++; }, null);
            Back = this.WhenAnyValue(vm => vm.CurrentIndex, idx => idx > 0).ToCommand()
                .OnExecuteCompleted(_ => { CurrentIndex--; }, null);
            Finish = this.WhenAnyValue(vm => vm.CurrentIndex, idx => idx == lastIndex).ToCommand()
                .OnExecuteCompleted(_ =>
                {
                    // Finishing forces the checkbox on before closing, so completing the
                    // walkthrough suppresses further display.
                    IsCheckedDoNotShowTips = true;
                    CloseDialogCommand.Execute(true);
                }, null);

            ViewClosing = ReactiveCommand.Create();
            ViewClosing.SubscribeSafe(_ =>
            {
                // The adapter receives the inverse of the checkbox, so a checked box passes false.
                echoingServiceAdapter.ShowOutlookInstructionTips(!IsCheckedDoNotShowTips);
            }, exceptionLogger);

            this.WhenAnyValue(vm => vm.CurrentIndex)
                .Select(idx => instractionTipsSources[idx])
                .ToProperty(this, vm => vm.ImageSource, out imageSourceOAPH, scheduler: RxApp.MainThreadScheduler);
        }

        private int CurrentIndex
        {
            get { return currentIndex; }
            set { this.RaiseAndSetIfChanged(ref currentIndex, value); }
        }

        public bool IsCheckedDoNotShowTips
        {
            get { return isCheckedDoNotShowTips; }
            set { this.RaiseAndSetIfChanged(ref isCheckedDoNotShowTips, value); }
        }
        public string ImageSource => imageSourceOAPH.Value;

        public IReactiveCommand<object> Back { get; private set; }
        public IReactiveCommand<object> Next { get; private set; }
        public IReactiveCommand<object> Finish { get; private set; }
        public IReactiveCommand<object> ViewClosing { get; set; }
    }
}
