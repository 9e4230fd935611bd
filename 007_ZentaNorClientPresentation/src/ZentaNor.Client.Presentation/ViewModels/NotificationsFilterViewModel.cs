/*
 * Presents one date-filtered slice of a notification list under a header. Entries is a derived
 * view of the source that keeps only items whose age in days passes the supplied filter, sorted
 * newest first. IsEmpty follows the derived list and starts from its current state.
 */
using System;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Presentation.ViewModels.ActivityCenter;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class NotificationsFilterViewModel : ReactiveObject
    {
        readonly ObservableAsPropertyHelper<bool> isEmptyPropertyHelper;
        IReactiveDerivedList<DocumentVersionNotificationViewModel> entries;
        string header;
        string automationId;
        bool isExpanded = true;

        public NotificationsFilterViewModel(
            string header, 
            string automationId,
            Func<int, bool> dateFilter, 
            IReactiveList<DocumentVersionNotificationViewModel> source,
            IDateTimeHelper dateTimeHelper)
        {
            this.header = header;
            this.automationId = automationId;

            // The filter receives whole days between today and the local date of LocalTicks, so
            // anything from today gives 0 and anything from yesterday gives 1; the comparer
            // compares y to x, giving descending LocalTicks.
            this.entries = source.CreateDerivedCollection(
                x => x,
                x => dateFilter.Invoke((dateTimeHelper.Today - new DateTime(x.LocalTicks, DateTimeKind.Local).Date).Days),
                (x, y) => y.LocalTicks.CompareTo(x.LocalTicks));
            
            // The deferred current value comes first, then later IsEmptyChanged events follow, so
            // IsEmpty is correct at once; true is the initial value, and updates arrive on the
            // main thread scheduler.
            Observable.Concat(Observable.Defer(() => Observable.Return(this.entries.IsEmpty)), this.entries.IsEmptyChanged)
                .ToProperty(this, vm => vm.IsEmpty, out this.isEmptyPropertyHelper, true, RxApp.MainThreadScheduler);
        }

        public IReactiveDerivedList<DocumentVersionNotificationViewModel> Entries
        {
            get
            {
                return this.entries;
            }
            private set
            {
                this.RaiseAndSetIfChanged(ref this.entries, value);
            }
        }

        public string Header
        {
            get
            {
                return this.header;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref this.header, value);
            }
        }

        public string AutomationId
        {
            get
            {
                return this.automationId;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref this.automationId, value);
            }
        }

        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }
            set
            {
                this.RaiseAndSetIfChanged(ref this.isExpanded, value);
            }
        }

        /// <summary>
        /// The value comes from the helper, so it reflects the last emission delivered on the main
        /// thread.
        /// </summary>
        public bool IsEmpty => this.isEmptyPropertyHelper.Value;
    }
}
