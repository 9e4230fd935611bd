using System;
using System.Reactive.Linq;
using ZentaNor.Client.Common.Interfaces;
using ReactiveUI;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class NotificationsFilterViewModel : ReactiveObject
    {
        readonly ObservableAsPropertyHelper<bool> isEmptyPropertyHelper;
        IReactiveDerivedList<DocumentVersionNotificationViewModel> entries;
        string header;

        public NotificationsFilterViewModel(
            string header, 
            Func<int, bool> dateFilter, 
            IReactiveList<DocumentVersionNotificationViewModel> source,
            IDateTimeHelper dateTimeHelper)
        {
            this.header = header;

            this.entries = source.CreateDerivedCollection(
                x => x,
                x => dateFilter.Invoke((dateTimeHelper.Today - new DateTime(x.LocalTicks, DateTimeKind.Local).Date).Days),
                (x, y) => y.LocalTicks.CompareTo(x.LocalTicks));
            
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

        public bool IsEmpty => this.isEmptyPropertyHelper.Value;
    }
}
