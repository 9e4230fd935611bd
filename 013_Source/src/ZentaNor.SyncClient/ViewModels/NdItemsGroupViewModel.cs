/*
 * Groups item view models under a header with an IsEmpty flag, either over a given sequence or as
 * a date-filtered, newest-first view of a reactive list.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;

namespace ZentaNor.SyncClient.ViewModels
{
    public class NdItemsGroupViewModel : ReactiveObject
    {
        private readonly ObservableAsPropertyHelper<bool> isEmptyPropertyHelper;

        private IReactiveDerivedList<NdItemViewModelBase> entries;
        private string header;

        public NdItemsGroupViewModel(string header, IEnumerable<NdItemViewModelBase> ndItems)
        {
            this.header = header;
            // The identity selector keeps the same view model instances in the group.
            entries = ndItems.CreateDerivedCollection(x => x);
            isEmptyPropertyHelper = entries.IsEmptyChanged.ToProperty(this, vm => vm.IsEmpty, entries.IsEmpty);
        }

        public NdItemsGroupViewModel(
            string header,
            Func<int, bool> dateFilter,
            IReactiveList<NdItemViewModelBase> source,
            IDateTimeHelper dateTimeHelper)
        {
            this.header = header;

            // Ticks are read as UTC whatever their Kind, converted to the local date and
            // subtracted from Today; an update at 23:30 UTC yesterday seen at UTC+2 falls on
            // today, so dateFilter gets 0. The comparer puts the newest items first.
            entries = source.CreateDerivedCollection(
                x => x,
                x => dateFilter((dateTimeHelper.Today - (new DateTime(x.LastUpdatedTimeUtc.Ticks, DateTimeKind.Utc).ToLocalTime()).Date).Days),
                (x, y) => y.LastUpdatedTimeUtc.Ticks.CompareTo(x.LastUpdatedTimeUtc.Ticks));
            // Defer reads IsEmpty at subscription time, so the first value reflects the filtered
            // list at that moment.
            isEmptyPropertyHelper = Observable.Defer(() => Observable.Return(entries.IsEmpty)).Concat(entries.IsEmptyChanged)
                .ToProperty(this, vm => vm.IsEmpty, entries.IsEmpty);
        }

        public IReactiveDerivedList<NdItemViewModelBase> Entries
        {
            get => entries;
            private set => this.RaiseAndSetIfChanged(ref entries, value);
        }

        public string Header
        {
            get => header;
            set => this.RaiseAndSetIfChanged(ref header, value);
        }

        public bool IsEmpty => isEmptyPropertyHelper.Value;
    }
}
